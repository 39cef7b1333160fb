using System;
using System.Collections.Generic;
using System.Linq;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// This class represents an customer
    /// For exporting a dataset, some information about the customer should be added.
    /// As the Instrument may be used at different facilities for different customers,
    /// the User needs to provide this information.
    /// </summary>
    [System.SerializableAttribute()]
    public class CustomerInfo : DataEntityBase  
    {
        /// <summary>
        /// Customer name
        /// </summary>
        private string _customer;
        public string Customer
        {
            get { return _customer; }
            set
            {
                // Raises the change event only when the value actually differs, so repeating an
                // assignment is silent.
                if (_customer != value)
                {
                    _customer = value;
                    OnPropertyChanged("Customer");
                }
            }
        }
        /// <summary>
        /// Subdivision e.g. department of Cusomer
        /// </summary>
        private string _location;
        public string Location
        {
            get { return _location; }
            set
            {
                if (_location != value)
                {
                    _location = value;
                    OnPropertyChanged("Location");
                }
            }
        }
        /// <summary>
        /// City name where the instrument was used
        /// </summary>
        private string _city;
        public string City
        {
            get { return _city; }
            set
            {
                if (_city != value)
                {
                    _city = value;
                    OnPropertyChanged("City");
                }
            }
        }

        public override string ToString()
        {
            return ToStringFormat(" ");
        }

        public string ToStringFormat(string separator)
        {
            // Order is Customer, City, Location, which differs from the declaration order. Null or
            // empty parts are skipped. Example: "Acme", null, "Lab" gives "Acme Lab". If all three
            // are empty, the result is "".
            IEnumerable<string> items = new List<string>(){ Customer, City, Location }.Where(s => !String.IsNullOrEmpty(s));
            return string.Join(separator, items);
        }
    }
}
