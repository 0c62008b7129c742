/*
 * Read-only contract for a user's id and name.
 */
namespace BelroVik
{
    public interface IUser
    {
        string userId { get; }
        string name { get; }
    }
}
