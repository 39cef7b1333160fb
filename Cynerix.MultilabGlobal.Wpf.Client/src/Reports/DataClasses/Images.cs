/*
 * Plain data holder with ten independent string properties, Image1 through Image10, for the report
 * layer; it has no logic, and each property stays null until a caller assigns it.
 */
namespace Cynerix.MultilabGlobal.Wpf.Client.Reports.DataClasses
{
    /// <summary>
    /// The properties are unrelated slots, and nothing checks which of them are set.
    /// </summary>
    public class Images
    {
        public string Image1
        {
            get;
            set;
        }

        public string Image2
        {
            get;
            set;
        }

        public string Image3
        {
            get;
            set;
        }

        public string Image4
        {
            get;
            set;
        }

        public string Image5
        {
            get;
            set;
        }

        public string Image6
        {
            get;
            set;
        }

        public string Image7
        {
            get;
            set;
        }

        public string Image8
        {
            get;
            set;
        }

        public string Image9
        {
            get;
            set;
        }

        public string Image10
        {
            get;
            set;
        }
    }
}
