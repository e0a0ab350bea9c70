namespace eWarehouse.Model.Request
{
    // Reply of the LMS licence service to UserManager.ValidateLic.
    public class LMSResponse
    {
        public bool IsValid { get; set; }
        public string Message { get; set; }
    }
}
