using System;
namespace BelbeLio
{
    /// <summary>
    /// Plain data for one menu row. Title is shown to the user and is also the key that picks the
    /// page.
    /// </summary>
    public class CustomMasterPageItem
    {
        /// <summary>
        ///  Title of the built CustomMasterPageItem
        /// </summary>
        /// <value>String</value>
        public string Title { get; set; }

        /// <summary>
        ///  Icon for the built CustomMasterPageItem
        /// </summary>
        /// <value>String</value>
        public string IconSource { get; set; }
    }
}
