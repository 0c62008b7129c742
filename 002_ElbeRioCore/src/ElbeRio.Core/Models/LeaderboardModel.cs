namespace BelroVik
{
    // The leaders of a resort (SnowReport.ResortLeaderboard); PlaceDetailPage lists them through AchievementModel.LoadLeadersByResort.
    public class LeaderboardModel : ViewModel
    {
    }
}
