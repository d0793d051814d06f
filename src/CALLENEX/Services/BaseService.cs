/*
 * Base for services: an init flag, and consent that needs the analytics preference with
 * SharingData at 0.
 */
namespace CALLENEX.Services
{
    public class BaseService
    {
        public bool IsInitialized { get; protected set; }

        protected bool IsAnalyticsEnabledByUser =>
            EnvConfig.HasPP(EnvConfig.ENABLE_ANALYTICS_PP) && DataManager.Settings.SharingData.Value == 0;
    }
}
