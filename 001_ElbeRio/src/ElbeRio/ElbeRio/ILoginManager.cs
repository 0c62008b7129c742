/*
 * Declares one method, ShowMainPage, which takes and returns nothing.
 */
namespace ElbeRio
{
    public interface ILoginManager
    {
        void ShowMainPage();
    }
}
