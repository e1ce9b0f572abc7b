/*
 * Holds two strings for one item, a name and a result. Both start as empty strings rather than
 * null, and their setters store whatever they are given, null included. ToString defers to
 * ModelBase.
 */
#region using


#endregion

namespace GallaNia.Base
{
    /// <summary>
    /// ItemModel class.
    /// </summary>
    public class ItemModel : ModelBase
    {
        #region variable

        #region private

        /// <summary>
        /// Backing field for ItemName; it starts empty, so a fresh instance never returns null.
        /// </summary>
        private string itemName = string.Empty;

        /// <summary>
        /// Backing field for Result; like itemName, it starts as an empty string.
        /// </summary>
        private string result = string.Empty;

        #endregion

        #endregion

        #region method

        #region public

        /// <summary>
        /// ItemName.
        /// </summary>
        public string ItemName
        {
            get
            {
                return this.itemName;
            }
            set
            {
                this.itemName = value;
            }
        }

        /// <summary>
        /// Result.
        /// </summary>
        public string Result
        {
            get
            {
                return this.result;
            }
            set
            {
                this.result = value;
            }
        }

        /// <summary>
        /// Object String.
        /// </summary>
        /// <returns>
        /// String.
        /// </returns>
        /// <seealso cref="Object.ToString()"/>
        public override string ToString()
        {
            // Hands off to ModelBase; this override adds neither ItemName nor Result to the text.
            return base.ToString();
        }
        #endregion

        #endregion
    }
}
