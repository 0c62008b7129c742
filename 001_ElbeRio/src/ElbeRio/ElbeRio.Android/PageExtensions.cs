/*
 * Extension methods on a Xamarin.Forms Page share a route through the cross-platform share plugin
 * and decide what happens when the user taps another user. UserClickedAction runs its checks in a
 * fixed order: registration complete, online, the tapped user is the account holder, an existing
 * team member, a pending friend request, and otherwise an invite. Each check that applies ends the
 * method. Navigation is requested by sending "profileEdit" or "profileDetails" through
 * MessagingCenter rather than by pushing pages. Account, team and request state are all read from
 * CommonState.Account.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Share;
using Plugin.Share.Abstractions;
using BelroVik;
using Xamarin.Forms;
using ElbeRio.Properties;

namespace ElbeRio
{
    public static class PageExtensions
    {
        /// <summary>
        /// A null route or a platform without share support returns quietly, and any exception
        /// thrown while sharing is swallowed, so the caller never learns that sharing failed.
        /// </summary>
        public static async Task ShareRouteAsync(this Page page, Route route)
        {
            if (route == null)
                return;
            try
            {
                if (!CrossShare.IsSupported)
                    return;

                IShare crossShare = CrossShare.Current;
                var shareMessage = new ShareMessage()
                {
                    Title = route.displayName,
                    Text = route.displayName,
                    Url = route.webSiteUrl
                };
                // Mail is left out of the activity list, and the chooser shows a localized title.
                var shareOptions = new ShareOptions
                {
                    ChooserTitle = Resources.ShareActivity,
                    ExcludedUIActivityTypes = new[] { ShareUIActivityType.Mail }
                };
                await crossShare.Share(shareMessage, shareOptions);
            }
            catch { }
        }

        public static async Task UserClickedAction(this Page page, IUser user)
        {
            if (user == null)
                return;

            // An unregistered user is offered the profile editor and the method stops here,
            // whichever button is pressed.
            if (!CommonState.Account.IsRegistrationComplete)
            {
                if (await page.DisplayAlert(Resources.MsgRegistration, Resources.MsgCompleteRegistration, Resources.OK, Resources.Cancel))
                {
                    MessagingCenter.Send(page, "profileEdit");
                }
                return;
            }

            // Only one reconnect is tried; if the account is still offline afterwards, an alert is
            // shown and nothing else happens.
            if (!CommonState.Account.IsOnline)
            {
                await CommonState.Account.ConnectAsync();
                if (!CommonState.Account.IsOnline)
                {
                    await page.DisplayAlert(Resources.MsgOfflineTitle, Resources.MsgUnableToConnect, Resources.OK);
                    return;
                }
            }

            // Tapping your own entry opens profile details, with the user passed as the single
            // element of an object array.
            if (user.userId == CommonState.Account.UserProfile.userId)
            {
                MessagingCenter.Send(page, "profileDetails", new object[] { user });
                return;
            }

            // The pending request is looked up first but is used only when the user is not already
            // a team member.
            var friendRequest = CommonState.Account.Teams.FriendRequests.FirstOrDefault(t => t.userId == user.userId);

            if (CommonState.Account.Teams.Items.Any(t => t.userId == user.userId))
            {
                MessagingCenter.Send(page, "profileDetails", new object[] { user });
                return;
            }

            if (friendRequest != null)
            {
                // DisplayAlert returns true for the confirm button and false for reject, so
                // choosing reject leads to a second prompt before anything is removed.
                if (await page.DisplayAlert(Resources.MsgFriendsTitle, Resources.zConfirmOrRejectFriend, Resources.zConfirm, Resources.zReject))
                {
                    // A null result means success; otherwise the returned string is error text
                    // that is shown in the failure message.
                    var errorMessage = await CommonState.Account.Teams.AcceptFriendsRequestAsync(friendRequest);
                    if (errorMessage != null)
                    {
                        await page.DisplayAlert(Resources.MsgAcceptFriendRequest, string.Format(Resources.MsgCannotAcceptRequest, friendRequest.displayName, errorMessage), Resources.OK);
                    }
                    else
                    {
                        await page.DisplayAlert(Resources.MsgFriendsTitle, string.Format(Resources.MsgCongratsConnected, friendRequest.displayName), Resources.OK);
                    }
                }
                else if (await page.DisplayAlert(Resources.MsgFriendRequestTitle, string.Format(Resources.MsgRejectRequest, friendRequest.displayName), Resources.OK, Resources.Cancel))
                {
                    // A rejected request is removed with the same call used for team members, and
                    // the team list is reloaded from the cloud only if removal succeeds;
                    // acceptance does no reload.
                    var errorMessage = await CommonState.Account.Teams.RemoveTeamMemberAsync(friendRequest);
                    if (errorMessage != null)
                    {
                        await page.DisplayAlert(Resources.MsgFriendRequestTitle, string.Format(Resources.MsgCannotRejectRequest, friendRequest.displayName, errorMessage), Resources.OK);
                    }
                    else
                    {
                        await CommonState.Account.Teams.LoadCloudAsync();
                    }
                }
            }
            else
            {
                // The user has no team link and no pending request, so the only offer is an invite
                // by userId.
                if (await page.DisplayAlert(Resources.MsgFriendsTitle, string.Format(Resources.MsgViewStatsFriends, user.name), Resources.OK, Resources.Cancel))
                {
                    var inviteError = await CommonState.Account.Teams.InviteFriendByUserIdAsync(user.userId);
                    if (inviteError != null)
                    {
                        await page.DisplayAlert(Resources.MsgInviteTitle, inviteError, Resources.OK);
                    }
                    else
                    {
                        await page.DisplayAlert(Resources.MsgInviteTitle, Resources.MsgInviteSent, Resources.OK);
                    }
                }
            }
        }

    }
}
