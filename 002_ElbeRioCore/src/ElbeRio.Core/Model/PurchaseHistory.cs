/*
 * PurchaseHistory is one subscription purchase record, mapped to the "PurchaseHistory"
 * mobile-service table and also kept as a list in the local JSON cache. Licensing keeps one record
 * per product ID and only pushes its expDate later. Setters raise change notification through
 * ViewModel.SetValue.
 */
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;
using System.Runtime.Serialization;
using System;

namespace BelroVik
{
    /// <summary>
    /// Cached list of purchases
    /// </summary>
    [DataTable("PurchaseHistory")]
    [DataContract]
    public class PurchaseHistory : ViewModel
    {
        public PurchaseHistory()
        {

        }

        /// <summary>
        /// An Id of 0 means the record has not been inserted on the server yet, which is how
        /// SaveAsync chooses between insert and update.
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

        /// <summary>
        /// Set from the store transaction time; uses DataMember rather than JsonProperty, and is
        /// still serialized under the contract.
        /// </summary>
        private DateTimeOffset _createDt;
        [DataMember(Name = "createDate")]
        public DateTimeOffset createDate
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
        /// The expiry the licence check uses: its DateTime part is compared with local time, and it
        /// is only ever raised, never lowered.
        /// </summary>
        private DateTimeOffset _expDt;
        [JsonProperty(PropertyName = "expDate")]
        public DateTimeOffset expDate
        {
            get
            {
                return _expDt;
            }
            set
            {
                SetValue(ref _expDt, value, new string[] { "expDate" });
            }
        }

        private string _product;
        [JsonProperty(PropertyName = "product")]
        public string product
        {
            get
            {
                return _product;
            }
            set
            {
                SetValue(ref _product, value, new string[] { "product" });
            }
        }

        /// <summary>
        /// Licensing sets this to false for every record it creates and does not set a receipt.
        /// </summary>
        private bool _appleReceipt;
        [JsonProperty(PropertyName = "appleReceipt")]
        public bool appleReceipt
        {
            get { return _appleReceipt; }
            set { SetValue(ref _appleReceipt, value, new string[] { "appleReceipt" }); }
        }

        private string _receipt;
        [JsonProperty(PropertyName = "receipt")]
        public string receipt
        {
            get { return _receipt; }
            set { SetValue(ref _receipt, value, new string[] { "receipt" }); }
        } 
    }
}
