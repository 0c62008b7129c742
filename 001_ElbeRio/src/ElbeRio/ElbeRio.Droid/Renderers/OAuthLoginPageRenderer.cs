/*
 * Renders the OAuth login page on Android. On first attachment it keeps the page and branches on
 * its social service type, Facebook, LiveConnect or other. Any exception raised inside that branch
 * is logged instead of being thrown to the caller.
 */
using Android.Content;
using Android.Widget;
using Android.Graphics.Drawables;
using Android.Graphics;
using Xamarin.Forms;
using BelroVik;

namespace ElbeRio
{
    public class OAuthLoginPageRenderer : global::Xamarin.Forms.Platform.Android.PageRenderer
    {
        OAuthLoginPage _page;

        protected override void OnElementChanged(global::Xamarin.Forms.Platform.Android.ElementChangedEventArgs<global::Xamarin.Forms.Page> e)
        {
            base.OnElementChanged(e);

            // The page is stored and examined only when there is no old element, that is on first
            // attachment.
            if (e.OldElement == null)
            {
                _page = e.NewElement as OAuthLoginPage;
                var ctx = this.Context;
                if (_page != null)
                {
                    try {
                        // A page of any other type leaves _page null and skips the switch.
                        switch (_page.serviceType)
                        {
                            case SocialServiceType.Facebook:
                                {
                                    
                                    break;
                                }
                            case SocialServiceType.LiveConnect:
                                {
                                    
                                    break;
                                }
                            default:
                                break;
                        }
                    } catch (System.Exception ex) {
                        Logger.WriteLine (ex);
                    }
                }
            }
        }
    }
}
