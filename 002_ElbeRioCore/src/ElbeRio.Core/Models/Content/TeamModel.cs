/*
 * Items and FriendRequests are refilled from one List<Team> by Update: both are cleared, then
 * filled in displayName order by the confirmed flag. RefreshAsync shows the JSON cache first and
 * then awaits the server load. LoadCloudAsync loads from the server only. The invite, accept and
 * remove methods change _teamsTable first. Accept and remove then fix up the two lists locally and
 * SaveAsync writes both back to the cache file. These three return null on success and the
 * exception message on failure.
 */
using Microsoft.WindowsAzure.MobileServices;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace BelroVik
{
    /// <summary>
    /// Friends of the current user: rows of the Teams table owned by the user (teamName "Friends").
    /// A confirmed row is a friend, an unconfirmed one is a friend request sent by its userId.
    /// </summary>
    public class TeamModel : ViewModel
    {
        /// <summary>
        /// Every query filters on this teamName, and NewMember writes it into each new row.
        /// </summary>
        public const string FRIENDS = "Friends";

        private ObservableCollection<Team> _items = new ObservableCollection<Team>();
        private ObservableCollection<Team> _friendRequests = new ObservableCollection<Team>();

        /// <summary>
        /// It is made with instantFetch true, so RefreshAsync finishes only after the server load
        /// has also been handed to Update.
        /// </summary>
        private DataLoader CacheDataLoader { get; set; }

        public TeamModel()
        {
            CacheDataLoader = new DataLoader(true);
        }

        public ObservableCollection<Team> Items
        {
            get { return _items; }
            set { SetValue(ref _items, value, "Items"); }
        }

        public ObservableCollection<Team> FriendRequests
        {
            get { return _friendRequests; }
            set { SetValue(ref _friendRequests, value, "FriendRequests"); }
        }

        private string UserId
        {
            // Null when there is no profile; the load methods then return early.
            get { return CommonState.Account.UserProfile?.userId; }
        }

        private string TeamFile
        {
            // The fixed prefix is cut off the id: "Winter:abc" gives "team_abc". An id shorter
            // than 7 characters throws ArgumentOutOfRangeException.
            get { return $"team_{UserId.Substring("Winter:".Length)}"; }
        }

        /// <summary>
        /// Loads the cached team, then the server's (requests and confirmations come from other users).
        /// </summary>
        public async Task RefreshAsync()
        {
            if (string.IsNullOrEmpty(UserId))
                return;

            // The first loader reads only the cache. The second goes through JsonCache.GetAsync
            // with LoadTeamAsync as its source, an expiry one hour ahead and forceRefresh set.
            // Both results pass through Update.
            await CacheDataLoader.LoadCacheThenRefreshAsync(() => JsonCache.GetFromCache<List<Team>>(Team.teamFolder, TeamFile),
                                                    () => JsonCache.GetAsync<List<Team>>(Team.teamFolder, TeamFile, () => LoadTeamAsync(), DateTime.Now.AddHours(1), forceRefresh: true),
                                                    (result) => Update(result)
                                                    );
        }

        /// <summary>
        /// Loads the team from the server.
        /// </summary>
        public async Task LoadCloudAsync()
        {
            if (string.IsNullOrEmpty(UserId))
                return;

            // Same server path as the second loader of RefreshAsync, without the cache step first.
            await CacheDataLoader.LoadAsync(() => JsonCache.GetAsync<List<Team>>(Team.teamFolder, TeamFile, () => LoadTeamAsync(), DateTime.Now.AddHours(1), forceRefresh: true),
                                            (result) => Update(result)
                                            );
        }

        private void Update(List<Team> result)
        {
            // A null result (no cache, offline, or a failed load) leaves the current lists as they
            // are.
            if (result == null)
                return;

            // The lists are cleared in place rather than replaced, so the same instances stay in
            // place and their setters are not called.
            Items.Clear();
            FriendRequests.Clear();
            // The order is by displayName, so "Ann" comes before "Bob" in both lists.
            foreach (var team in result.OrderBy(t => t.displayName))
            {
                if (team.isConfirmed)
                    Items.Add(team);
                else
                    FriendRequests.Add(team);
            }
        }

        private async Task<List<Team>> LoadTeamAsync()
        {
            // Returning null here makes Update leave the lists unchanged.
            if (!CommonState.Account.IsRegisteredAndAddedToDatabase || !CommonState.IsOnline)
                return null;

            try
            {
                // The id is copied into a local once, so the query expression uses a single value.
                var userId = UserId;
                // Keeps rows in the user's own team, leaving out null user ids and the user's own
                // id.
                return await CommonState._teamsTable
                    .Where(t => t.ownerId == userId && t.userId != null && t.userId != userId && t.teamName == FRIENDS)
                    .LoadAllAsync(1000);
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
            return null;
        }

        private async Task SaveAsync()
        {
            try
            {
                // Confirmed rows and requests are written together, in the same shape that Update
                // splits apart again.
                await JsonCache.Set(Team.teamFolder, TeamFile, Items.Concat(FriendRequests).ToArray());
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }

        /// <summary>
        /// The profile fields are copied into the row when it is created, so later profile changes
        /// do not reach it.
        /// </summary>
        private static Team NewMember(Profile user, string ownerId, bool isConfirmed)
        {
            return new Team
            {
                createDate = DateTime.UtcNow,
                teamName = FRIENDS,
                ownerId = ownerId,
                userId = user.userId,
                displayName = user.name,
                isConfirmed = isConfirmed,
                userPictureUrl = user.imageUrl,
                vertical = user.totalVertical,
                distance = user.distance,
                isFemale = user.isFemale,
                isSkier = user.isSkier,
                isSnowboarder = user.isSnowboarder,
                latitude = user.latitude,
                longitude = user.longitude,
                lastActivityId = user.lastActivityId,
                country = user.state
            };
        }

        /// <summary>
        /// Sends a friend request: an unconfirmed row with the current user in the other user's team.
        /// </summary>
        /// <returns>null when sent, otherwise the error message</returns>
        public async Task<string> InviteFriendByUserIdAsync(string userId)
        {
            try
            {
                var me = CommonState.Account.UserProfile;
                var myId = me.userId;
                // Looks for an earlier request by this user in the target's team. If one exists,
                // nothing is inserted and the method still returns null.
                var existing = await CommonState._teamsTable
                    .Where(t => t.ownerId == userId && t.userId == myId && t.teamName == FRIENDS)
                    .ToListAsync();
                if (existing.Count == 0)
                {
                    // The row is owned by the other user and left unconfirmed, so it lands in
                    // their FriendRequests.
                    await CommonState._teamsTable.InsertAsync(NewMember(me, userId, false));
                }
                return null;
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
                return ex.Message;
            }
        }

        /// <summary>
        /// Confirms a friend request and adds the current user to the requester's team.
        /// </summary>
        /// <returns>null when accepted, otherwise the error message</returns>
        public async Task<string> AcceptFriendsRequestAsync(Team request)
        {
            try
            {
                var me = CommonState.Account.UserProfile;
                var myId = me.userId;
                var requesterId = request.userId;

                // The catch block sets this back to false if any later step throws.
                request.isConfirmed = true;
                await CommonState._teamsTable.UpdateAsync(request);

                // Looks for the mirror row, with the current user in the requester's team. It is
                // inserted confirmed if missing, or confirmed if it is still pending.
                var mine = await CommonState._teamsTable
                    .Where(t => t.ownerId == requesterId && t.userId == myId && t.teamName == FRIENDS)
                    .ToListAsync();
                if (mine.Count == 0)
                {
                    await CommonState._teamsTable.InsertAsync(NewMember(me, requesterId, true));
                }
                else if (!mine[0].isConfirmed)
                {
                    mine[0].isConfirmed = true;
                    await CommonState._teamsTable.UpdateAsync(mine[0]);
                }

                // The lists are changed locally instead of reloaded, and the cache is rewritten to
                // match them.
                FriendRequests.Remove(request);
                Items.Add(request);
                await SaveAsync();
                return null;
            }
            catch (Exception ex)
            {
                request.isConfirmed = false;
                Logger.WriteLine(ex);
                return ex.Message;
            }
        }

        /// <summary>
        /// Removes a friend or rejects a friend request, on both sides.
        /// </summary>
        /// <returns>null when removed, otherwise the error message</returns>
        public async Task<string> RemoveTeamMemberAsync(Team member)
        {
            try
            {
                var myId = CommonState.Account.UserProfile.userId;
                var memberId = member.userId;

                // The user's own row is deleted first, then every mirror row in the member's team.
                // For a rejected request there may be no mirror row, and the loop does nothing.
                await CommonState._teamsTable.DeleteAsync(member);

                var mine = await CommonState._teamsTable
                    .Where(t => t.ownerId == memberId && t.userId == myId && t.teamName == FRIENDS)
                    .ToListAsync();
                foreach (var row in mine)
                {
                    await CommonState._teamsTable.DeleteAsync(row);
                }

                // The member is removed from both lists, since it may sit in either one; Remove
                // ignores a list that does not hold it.
                Items.Remove(member);
                FriendRequests.Remove(member);
                await SaveAsync();
                return null;
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
                return ex.Message;
            }
        }
    }
}
