/*
 * Analytics contract: Init, opt-out, and reporting quest start and completion by name.
 */
namespace CALLENEX.Services
{
    public interface IAnalyticsService
    {
        void Init();
        void OptOut();
        void StartQuest(string questName);
        void CompleteQuest(string questName);
    }
}
