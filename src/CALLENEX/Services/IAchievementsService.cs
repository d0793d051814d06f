/*
 * Achievement service contract: Init, and unlocking one id or several cached ids.
 */
namespace CALLENEX.Services
{
    public interface IAchievementsService
    {
        void Init();
        void UnlockAchievements(string id);
        void UnlockCachedAchievements(string[] ids);
    }
}
