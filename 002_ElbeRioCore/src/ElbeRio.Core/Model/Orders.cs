/*
 * Defines the Orders record stored in the "Orders" mobile-service table and a small OrderModel
 * that submits one. Each property raises change notification through ViewModel.SetValue with its
 * own name, and serializes under a lower-camel name given by JsonProperty or DataMember.
 * SubmitOrderAsync reports results as a string: null on success, or a user-facing message when
 * offline or when the insert fails.
 */
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace BelroVik
{
    /// <summary>
    /// DataTable links the type to the server's "Orders" table. Because of DataContract, Json.NET
    /// serializes only members marked with DataMember or JsonProperty, so every stored property
    /// needs one of the two attributes.
    /// </summary>
    [DataTable("Orders")]
    [DataContract]
    public class Orders : ViewModel
    {
        public Orders()
        {
            
        }

        /// <summary>
        /// Serialized as "id", the server key; an unsaved order keeps the int default of 0.
        /// </summary>
        private int _id;
        [JsonProperty(PropertyName = "id")]
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                SetValue(ref _id, value, new string[] { "Id" });
            }
        }

        /// <summary>
        /// Links the order to an account; the class itself does not fill it in, so the caller must
        /// set it before submitting.
        /// </summary>
        private string _userId;
        [JsonProperty(PropertyName = "userId")]
        public string userId
        {
            get
            {
                return _userId;
            }
            set
            {
                SetValue(ref _userId, value, new string[] { "userId" });
            }
        }

        private string _firstName;
        [JsonProperty(PropertyName = "firstName")]
        public string firstName
        {
            get
            {
                return _firstName;
            }
            set
            {
                SetValue(ref _firstName, value, new string[] { "firstName" });
            }
        }

        private string _lastName;
        [JsonProperty(PropertyName = "lastName")]
        public string lastName
        {
            get
            {
                return _lastName;
            }
            set
            {
                SetValue(ref _lastName, value, new string[] { "lastName" });
            }
        }

        /// <summary>
        /// Uses DataMember instead of JsonProperty; the serialized name is still "email". Any
        /// property added later needs one of these attributes, or it will not be sent.
        /// </summary>
        private string _email;
        [DataMember(Name = "email")]
        public string email
        {
            get
            {
                return _email;
            }
            set
            {
                SetValue(ref _email, value, new string[] { "email" });
            }
        }

        /// <summary>
        /// Plain DateTime with no offset, unlike the DateTimeOffset dates in PurchaseHistory;
        /// nothing here sets it, so it starts at DateTime.MinValue.
        /// </summary>
        private DateTime _createDt;
        [DataMember(Name = "createDate")]
        public DateTime createDate
        {
            get
            {
                return _createDt;
            }
            set
            {
                SetValue(ref _createDt, value, new string[] { "createDate" });
            }
        }


        /// <summary>
        /// Together with isSkier, this flag selects the avatar returned by userImage.
        /// </summary>
        private bool _isFemale;
        [JsonProperty(PropertyName = "isFemale")]
        public bool isFemale
        {
            get
            {
                return _isFemale;
            }
            set
            {
                SetValue(ref _isFemale, value, new string[] { "isFemale" });
            }
        }

        /// <summary>
        /// Decides between the ski and snowboard avatars in userImage: false means snowboard, even
        /// if isSnowboarder is also false.
        /// </summary>
        private bool _isSkier;
        [JsonProperty(PropertyName = "isSkier")]
        public bool isSkier
        {
            get
            {
                return _isSkier;
            }
            set
            {
                SetValue(ref _isSkier, value, new string[] { "isSkier" });
            }
        }

        /// <summary>
        /// Stored with the order but not read by userImage, so it does not affect the avatar.
        /// </summary>
        private bool _isSnowboarder;
        [JsonProperty(PropertyName = "isSnowboarder")]
        public bool isSnowboarder
        {
            get
            {
                return _isSnowboarder;
            }
            set
            {
                SetValue(ref _isSnowboarder, value, new string[] { "isSnowboarder" });
            }
        }

        /// <summary>
        /// Plain number with no unit conversion here; the form that fills it decides the unit, and
        /// weight and height are sent as entered.
        /// </summary>
        private double _weight;
        [JsonProperty(PropertyName = "weight")]
        public double weight
        {
            get
            {
                return _weight;
            }
            set
            {
                SetValue(ref _weight, value, new string[] { "weight" });
            }
        }

        private double _height;
        [JsonProperty(PropertyName = "height")]
        public double height
        {
            get
            {
                return _height;
            }
            set
            {
                SetValue(ref _height, value, new string[] { "height" });
            }
        }

        private DateTime _birthday;
        [JsonProperty(PropertyName = "birthday")]
        public DateTime birthday
        {
            get
            {
                return _birthday;
            }
            set
            {
                SetValue(ref _birthday, value, new string[] { "birthday" });
            }
        }

        private string _terrain;
        [JsonProperty(PropertyName = "terrain")]
        public string terrain
        {
            get
            {
                return _terrain;
            }
            set
            {
                SetValue(ref _terrain, value, new string[] { "terrain" });
            }
        }

        private string _forUse;
        [JsonProperty(PropertyName = "forUse")]
        public string forUse
        {
            get
            {
                return _forUse;
            }
            set
            {
                SetValue(ref _forUse, value, new string[] { "forUse" });
            }
        }

        private string _binding;
        [JsonProperty(PropertyName = "binding")]
        public string binding
        {
            get
            {
                return _binding;
            }
            set
            {
                SetValue(ref _binding, value, new string[] { "binding" });
            }
        }

        /// <summary>
        /// Whole numbers defaulting to 0, so an unanswered field cannot be told apart from an
        /// explicit zero on the server.
        /// </summary>
        private int _yearsOfSkiing;
        [JsonProperty(PropertyName = "yearsOfSkiing")]
        public int yearsOfSkiing
        {
            get
            {
                return _yearsOfSkiing;
            }
            set
            {
                SetValue(ref _yearsOfSkiing, value, new string[] { "yearsOfSkiing" });
            }
        }

        private int _daysPerSeason;
        [JsonProperty(PropertyName = "daysPerSeason")]
        public int daysPerSeason
        {
            get
            {
                return _daysPerSeason;
            }
            set
            {
                SetValue(ref _daysPerSeason, value, new string[] { "daysPerSeason" });
            }
        }

        private string _skillLevel;
        [JsonProperty(PropertyName = "skillLevel")]
        public string skillLevel
        {
            get
            {
                return _skillLevel;
            }
            set
            {
                SetValue(ref _skillLevel, value, new string[] { "skillLevel" });
            }
        }

        private string _currentSkiBrand;
        [JsonProperty(PropertyName = "currentSkiBrand")]
        public string currentSkiBrand
        {
            get
            {
                return _currentSkiBrand;
            }
            set
            {
                SetValue(ref _currentSkiBrand, value, new string[] { "currentSkiBrand" });
            }
        }

        private string _currentSkiModel;
        [JsonProperty(PropertyName = "currentSkiModel")]
        public string currentSkiModel
        {
            get
            {
                return _currentSkiModel;
            }
            set
            {
                SetValue(ref _currentSkiModel, value, new string[] { "currentSkiModel" });
            }
        }

        /// <summary>
        /// Like the other current-ski fields, 0 or null means not filled in; nothing here checks
        /// them for consistency.
        /// </summary>
        private int _currentSkiYear;
        [JsonProperty(PropertyName = "currentSkiYear")]
        public int currentSkiYear
        {
            get
            {
                return _currentSkiYear;
            }
            set
            {
                SetValue(ref _currentSkiYear, value, new string[] { "currentSkiYear" });
            }
        }

        private double _currentSkiLength;
        [JsonProperty(PropertyName = "currentSkiLength")]
        public double currentSkiLength
        {
            get
            {
                return _currentSkiLength;
            }
            set
            {
                SetValue(ref _currentSkiLength, value, new string[] { "currentSkiLength" });
            }
        }

        private string _currentSkiOpinion;
        [JsonProperty(PropertyName = "currentSkiOpinion")]
        public string currentSkiOpinion
        {
            get
            {
                return _currentSkiOpinion;
            }
            set
            {
                SetValue(ref _currentSkiOpinion, value, new string[] { "currentSkiOpinion" });
            }
        }

        private string _expectations;
        [JsonProperty(PropertyName = "expectations")]
        public string expectations
        {
            get
            {
                return _expectations;
            }
            set
            {
                SetValue(ref _expectations, value, new string[] { "expectations" });
            }
        }

        /// <summary>
        /// Defaults to true on a new order, unlike the other flags, so the server gets true unless
        /// the user turns it off.
        /// </summary>
        private bool _isWinterDesign = true;
        [JsonProperty(PropertyName = "isWinterDesign")]
        public bool isWinterDesign
        {
            get
            {
                return _isWinterDesign;
            }
            set
            {
                SetValue(ref _isWinterDesign, value, new string[] { "isWinterDesign" });
            }
        }

        /// <summary>
        /// Also true by default; an order submitted without touching it grants permission to share
        /// stats.
        /// </summary>
        private bool _isAllowedToShareStats = true;
        [JsonProperty(PropertyName = "isAllowedToShareStats")]
        public bool isAllowedToShareStats
        {
            get
            {
                return _isAllowedToShareStats;
            }
            set
            {
                SetValue(ref _isAllowedToShareStats, value, new string[] { "isAllowedToShareStats" });
            }
        }

        /// <summary>
        /// Computed from isSkier and isFemale on each read, one of four avatar paths. It is marked
        /// to stay out of serialized data, so it is never sent to the table.
        /// </summary>
        [IgnoreDataMember]
        public string userImage
        {
            get
            {
                if ( isSkier && !isFemale)
                    return "/Assets/avatars/m_ski_winterski.png";

                if (isSkier && isFemale)
                    return "/Assets/avatars/f_ski_winterski.png";

                if (!isSkier && !isFemale)
                    return "/Assets/avatars/m_snowboard_winterboard.png";

                if (!isSkier && isFemale)
                    return "/Assets/avatars/f_snowboard_winterboard.png";

                return "/Assets/avatars/user.png";
            }
        }
    }

    /// <summary>
    /// Stateless helper; the order table itself comes from CommonState.
    /// </summary>
    public class OrderModel : ViewModel
    {
        public OrderModel()
        {

        }

        /// <summary>
        /// Returns null on success or a message suitable for showing the user; callers should test
        /// for null, not catch exceptions.
        /// </summary>
        public async System.Threading.Tasks.Task<string> SubmitOrderAsync(Orders order)
        {
            try
            {
                // The offline check happens before any network call, so no insert is attempted and
                // the first message is returned at once.
                if (!CommonState.Account.IsOnline)
                    return "Must be registered to submit.";

                await CommonState._orderTable.InsertAsync(order);
            }
            catch
            {
                // Any failure, including a server rejection, becomes the same retry message, and
                // the exception details are not kept.
                return "Unable to submit at this time, please try later";
            }
            return null;
        }
    }
}
