// Stand-in for DOTween's hidden per-frame driver (library, rebuilt): advances every live tween each frame.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    internal sealed class DOTweenRunner : MonoBehaviour
    {
        private static DOTweenRunner _instance;
        private readonly List<Tween> _tweens = new List<Tween>();

        public static void Add(Tween tween)
        {
            if (_instance == null)
            {
                var runnerObject = new GameObject("DOTweenRunner");
                DontDestroyOnLoad(runnerObject);
                _instance = runnerObject.AddComponent<DOTweenRunner>();
            }

            _instance._tweens.Add(tween);
        }

        // Tweens run in the order they were made, so a later tween on the same value writes last.
        private void Update()
        {
            foreach (var tween in _tweens.ToArray())
            {
                if (!tween.Step()) _tweens.Remove(tween);
            }
        }
    }
}
