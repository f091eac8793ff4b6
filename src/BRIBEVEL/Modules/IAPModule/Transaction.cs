namespace BRIBEVEL.Modules.Iap
{
    /// <summary>
    /// A purchase's outcome, in the order of the billing binding's PurchaseResult.
    /// </summary>
    public enum ErrorCode
    {
        PURCHASE_SUCCESS,
        SKU_INVALID,
        FAILED,
        PRODUCT_ALREADY_OWNED,
        RECEIPT_INVALID,
        USER_CANCELED
    }

    /// <summary>
    /// One finished purchase; it is paid only when Error is PURCHASE_SUCCESS.
    /// </summary>
    public class Transaction
    {
        public string ProductSku { get; }
        public ErrorCode Error { get; }

        public Transaction(string productSku, ErrorCode error)
        {
            ProductSku = productSku;
            Error = error;
        }
    }
}
