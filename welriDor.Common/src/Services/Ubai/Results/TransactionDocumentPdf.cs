namespace welriDor.Common.Services.Ubai.Results
{
    public class TransactionDocumentPdfRequest
    {
        public string AccountId { get; set; }
        public string DocumentNumber { get; set; }
        public string IdmToken { get; set; }
        public string TenantId { get; set; }
        public string BankId { get; set; }
    }

    /// <summary>
    /// A Message means the receipt could not be had; otherwise Data holds one PDF per array.
    /// </summary>
    public class TransactionDocumentPdfResponse
    {
        public string Message { get; set; }
        public TransactionDocumentPdfData Data { get; set; }
    }

    public class TransactionDocumentPdfData
    {
        public byte[][] ByteData { get; set; }
    }
}
