// Stand-in for the Tokyo framework's scene commands (outside library, rebuilt): additive load, set active, unload.
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Tokyo.Command
{
    public class AsyncLoadSceneCommand : BaseCommand
    {
        private readonly string _sceneName;

        public AsyncLoadSceneCommand(string sceneName)
        {
            _sceneName = sceneName;
        }

        protected override void ExecInternal()
        {
            SceneOperation.CompleteWhenDone(SceneManager.LoadSceneAsync(_sceneName, LoadSceneMode.Additive), NotifyComplete);
        }
    }

    public class SetActiveSceneCommand : BaseCommand
    {
        private readonly string _sceneName;

        public SetActiveSceneCommand(string sceneName)
        {
            _sceneName = sceneName;
        }

        protected override void ExecInternal()
        {
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(_sceneName));
            NotifyComplete();
        }
    }

    public class UnloadSceneCommand : BaseCommand
    {
        private readonly string _sceneName;

        public UnloadSceneCommand(string sceneName)
        {
            _sceneName = sceneName;
        }

        protected override void ExecInternal()
        {
            SceneOperation.CompleteWhenDone(SceneManager.UnloadSceneAsync(_sceneName), NotifyComplete);
        }
    }

    internal static class SceneOperation
    {
        // No operation (no such scene loaded) completes at once; a handler added to a finished operation is called at once.
        public static void CompleteWhenDone(AsyncOperation operation, System.Action complete)
        {
            if (operation == null)
            {
                complete();
                return;
            }

            operation.completed += _ => complete();
        }
    }
}
