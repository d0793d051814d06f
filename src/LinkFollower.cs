/*
 * Moves a labelled item along a link's spline and reports its progress, collisions and arrival.
 * Init stores the research data and hides the item. StartFollower shows it and rewinds it to the
 * start. When the follower reaches the end, OnPathDone is raised, and trigger contacts on its
 * collider are passed on through OnTriggerEnter and OnTriggerExit. UpdateFollowerModifiers sets
 * the speed from a base value plus bonuses from completed research.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dreamteck.Splines;
using I2.Loc;
using CALLENEX.Research;
using TMPro;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class LinkFollower : MonoBehaviour
{
    /// <summary>
    /// OnDisable clears this composite, which disposes both trigger subscriptions but keeps the
    /// composite usable, so the next OnEnable can add fresh ones instead of stacking duplicates.
    /// </summary>
    private CompositeDisposable _triggerSubscriptions = new CompositeDisposable();
    private const float FOLLOWER_BUMP_DELAY = 1.5f;

    [field: SerializeField] public TextAlongSpline TextAlongSpline { get; private set; }
    public Action OnPathDone;
    public Action<Collider2D> OnTriggerEnter;
    public Action<Collider2D> OnTriggerExit;

    [SerializeField] protected SplineFollower _follower;
    [Space]
    [SerializeField] private Collider2D _followerCollider;
    [SerializeField] private Rigidbody2D _followerRigidbody;
    [Space]
    [SerializeField] private Localize _followerTextLocalized;
    [SerializeField] private TextMeshPro _followerText;
    [SerializeField] private SpriteRenderer _followerSR;

    private ResearchManager _researchManager;
    private List<ResearchConfigSO> _researchSpeedModifiers;
    public Vector3 Position => _follower.transform.position;
    public bool Follow => _follower.follow;

    public void Init(ResearchManager researchManager, List<ResearchConfigSO> researchSpeedModifiers)
    {
        _researchManager = researchManager;
        _researchSpeedModifiers = researchSpeedModifiers;
        // The item stays hidden and at percent 0 until StartFollower is called.
        AbortFollower();
    }
    
    private void OnEnable()
    {
        _follower.onEndReached += OnEndReached;
        
        _followerCollider
            .OnTriggerEnter2DAsObservable()
            .Subscribe(coll => OnTriggerEnter?.Invoke(coll))
            .AddTo(_triggerSubscriptions);
        
        _followerCollider
            .OnTriggerExit2DAsObservable()
            .Subscribe(coll => OnTriggerExit?.Invoke(coll))
            .AddTo(_triggerSubscriptions);
    }

    private void OnDisable()
    {
        _triggerSubscriptions?.Clear();
        _follower.onEndReached -= OnEndReached;
    }

    private void OnEndReached(double progress)
    {
        OnPathDone?.Invoke();
    }
    
    public void StartFollower()
    {
        SetActive(true);
        _follower.SetPercent(0);
        // Applies the rewind at once instead of waiting for the follower's next update.
        _follower.RebuildImmediate();
    }
    
    public void AbortFollower()
    {
        SetActive(false);
        _follower.SetPercent(0);
    }

    public float GetPercent()
    {
        return (float)_follower.GetPercent();
    }
    
    public void SetPercent(float percent)
    {
        _follower.SetPercent(percent);
    }

    public void SetTerm(string stuffTerm)
    {
        _followerTextLocalized.Term = stuffTerm;
    }
    
    private void SetActive(bool isActive)
    {
        _follower.follow = isActive;
        _followerRigidbody.simulated = isActive;
        TextAlongSpline.enabled = isActive;
        // The text gets the sprite's whole colour, RGB included, not only its alpha.
        var color = _followerSR.color;
        color.a = isActive ? 1 : 0;
        _followerSR.color = color;
        _followerText.color = color;
    }

    /// <summary>
    /// Has to be run with StartCoroutine; it halts movement for FOLLOWER_BUMP_DELAY seconds and
    /// then sets follow back to true.
    /// </summary>
    public IEnumerator DelayedContinueFollower()
    {
        _follower.follow = false;
        yield return new WaitForSeconds(FOLLOWER_BUMP_DELAY);
        _follower.follow = true;
    }

    public void UpdateFollowerModifiers(float baseSpeed)
    {
        // Example: base speed 2 with completed research values 0.5 and 1 gives a follow speed of
        // 3.5; with nothing completed it stays 2.
        var bonusSpeed = _researchSpeedModifiers.Where(i => _researchManager.IsResearchComplete(i)).
            Sum(t => t.Value);
        _follower.followSpeed = baseSpeed + bonusSpeed;
    }
}
