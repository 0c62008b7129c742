/*
 * Three service kinds; OAuthLoginPage stores a token only for the first two.
 */
namespace ElbeRio
{
    public enum SocialServiceType
    {
        Facebook,
        Twitter,
        LiveConnect
    }
}
