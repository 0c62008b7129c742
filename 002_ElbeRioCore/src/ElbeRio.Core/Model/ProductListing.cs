/*
 * ProductListing holds one store subscription listing for display: ID, title, description, price
 * as a number and as localized text, plus purchase, expiry and receipt fields. Each setter raises
 * change notification for the bound property. isExpired is derived from expirationDate and is
 * recomputed on every read.
 */
using System;

namespace BelroVik
{
    /// <summary>
    /// local copy of a Google Store / Microsoft Store product listing
    /// </summary>
    public class ProductListing : ViewModel
    {
        private string _productId;
        public string productId
        {
            get
            {
                return _productId;
            }
            set
            {
                SetValue(ref _productId, value, new string[] { "productId" });
            }
        }

        private string _title;
        public string title
        {
            get
            {
                return _title;
            }
            set
            {
                SetValue(ref _title, value, new string[] { "title" });
            }
        }

        private string _description;
        public string description
        {
            get
            {
                return _description;
            }
            set
            {
                SetValue(ref _description, value, new string[] { "description" });
            }
        }

        /// <summary>
        /// Set by Licensing from the store's micro-unit price, so it holds whole currency units
        /// such as 4.99.
        /// </summary>
        private double _price;
        public double price
        {
            get
            {
                return _price;
            }
            set
            {
                SetValue(ref _price, value, new string[] { "price" });
            }
        }

        /// <summary>
        /// The store's localized string, which MonthlyPrice and YearlyPrice show as is.
        /// </summary>
        private string _priceFormatted;
        public string priceFormatted
        {
            get
            {
                return _priceFormatted;
            }
            set
            {
                SetValue(ref _priceFormatted, value, new string[] { "priceFormatted" });
            }
        }

        private DateTime _purchaseDate;
        public DateTime purchaseDate
        {
            get
            {
                return _purchaseDate;
            }
            set
            {
                SetValue(ref _purchaseDate, value, new string[] { "purchaseDate" });
            }
        }

        private DateTime _expirationDate;
        public DateTime expirationDate
        {
            get
            {
                return _expirationDate;
            }
            set
            {
                // Also notifies "isExpired" because that property is computed from this one and
                // has no setter of its own.
                SetValue(ref _expirationDate, value, new string[] { "expirationDate", "isExpired" });
            }
        }

        private bool _isAppleReceipt;
        public bool isAppleReceipt
        {
            get { return _isAppleReceipt; }
            set { SetValue(ref _isAppleReceipt, value, new string[] { "isAppleReceipt" }); }
        }

        private string _receipt;
        public string receipt
        {
            get { return _receipt; }
            set { SetValue(ref _receipt, value, new string[] { "receipt" }); }
        }

        public bool isExpired
        {
            get
            {
                // Compared with local DateTime.Now on each read. A listing whose expirationDate
                // was never set holds DateTime.MinValue and so reads as expired.
                return (expirationDate < DateTime.Now );
            }
        }
	}
}
