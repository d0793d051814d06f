/*
 * Starts analytics and crash reporting only when EnvConfig.HasPP reports the analytics flag and
 * the SharingData setting is 0. Otherwise it completes without starting either.
 */
using Backtrace.Unity.Model;
using CALLENEX.Services;
using Tokyo.Command;
using UnityEngine;

public class InitAnalyticsManagersCommand : BaseCommand
{
    private readonly AnalyticsManager _analyticsManager;
    private readonly CrashHandlerManager _crashHandlerManager;
    private readonly BacktraceConfiguration _backtraceConfig;

    public InitAnalyticsManagersCommand(AnalyticsManager analyticsManager, CrashHandlerManager crashHandlerManager, BacktraceConfiguration backtraceConfig)
    {
        _analyticsManager = analyticsManager;
        _crashHandlerManager = crashHandlerManager;
        _backtraceConfig = backtraceConfig;
    }

    protected override void ExecInternal()
    {
        // ShowStartPlayWindowCommand sets this flag and stores 0 when the player accepts, so
        // nothing starts before the player has answered.
        if (EnvConfig.HasPP(EnvConfig.ENABLE_ANALYTICS_PP) && DataManager.Settings.SharingData.Value == 0)
        {
            _analyticsManager.Init();
            _crashHandlerManager.Init(_backtraceConfig);
        }

        NotifyComplete();
    }
}
