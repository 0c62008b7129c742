/*
 * Describes an activity by id, symbol, name and rank. Equality and hashing use only
 * activityTypeId, so keys with the same id count as one in sets or dictionaries.
 */
namespace BelroVik
{
    public class ActivityKey
    {
        public int activityTypeId { get; set; }
        public string activitySymbol { get; set; }
        public string activityName { get; set; }
        public int featuredRank { get; set; }

        public override bool Equals(object obj)
        {
            var itemObj = obj as ActivityKey;
            if (itemObj != null)
            {
                // Symbol, name and rank are ignored. Two keys with the same id but different names
                // are equal.
                return this.activityTypeId.Equals(itemObj.activityTypeId);
            }
            return false;
        }

        public bool Equals(ActivityKey p)
        {
            if (p == null)
                return false;

            return this.activityTypeId == p.activityTypeId;
        }

        public override int GetHashCode()
        {
            // The id itself is the hash, which matches Equals because both use only
            // activityTypeId.
            return this.activityTypeId;
        }
    }
}
