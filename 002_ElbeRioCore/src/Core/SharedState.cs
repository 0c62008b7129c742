/*
 * Holds one process-wide Twitter authorizer that PostTwitterAsync creates once and reuses.
 */
using System.Linq.Expressions;
using LinqToTwitter;

namespace BelroVik
{
	public class SharedState
	{
        public static IAuthorizer Authorizer { get; set; }

		public SharedState()
		{

		}
	}
}
