/*
 * Describes one purchasable VIP product and whether it is currently selected in a list.
 */
namespace 文字转语音.Models
{
    /// <summary>
    /// Vip 产品信息
    /// </summary>
    public class VipInfoModel
    {
        public int index { get; set; }
        public string title { get; set; }
        public string productId { get; set; }
        /// <summary>
        /// Price and promotionPrice are strings, so comparing or adding them requires parsing
        /// first.
        /// </summary>
        public string price { get; set; }
        public string promotionPrice { get; set; }
        public string quantity { get; set; }
        public string textsize { get; set; }
        public string productType { get; set; }
        /// <summary>
        /// Public setter lets a list toggle selection after construction.
        /// </summary>
        public bool isChecked { get; set; }

        /// <summary>
        /// All nine arguments are required, isChecked included, and each is stored without checks.
        /// </summary>
        public VipInfoModel(int index, string title, string productId, string price,
        string promotionPrice, string quantity, string textsize,
        string productType, bool isChecked)
        {
            this.index = index;
            this.title = title;
            this.productId = productId;
            this.price = price;
            this.promotionPrice = promotionPrice;
            this.quantity = quantity;
            this.textsize = textsize;
            this.productType = productType;
            this.isChecked = isChecked;
        }
    }
}
