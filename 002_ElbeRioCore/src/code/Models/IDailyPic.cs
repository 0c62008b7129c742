/*
 * Contract for an item with an id, like and comment counts, an observable Comments collection, a
 * get-only CommentsOnly sequence and async LoadCommentsAsync.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace BelroVik
{
    public interface IDailyPic
    {
        string id { get; set; }
        int likeCount { get; set; }
        int commentCount { get; set; }
        ObservableCollection<DailyPicComments> Comments { get; set; }
        IEnumerable<DailyPicComments> CommentsOnly { get; }
        Task LoadCommentsAsync();
    }
}
