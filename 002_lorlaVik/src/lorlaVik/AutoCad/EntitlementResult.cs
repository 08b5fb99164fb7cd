/*
 * Holds the outcome of an entitlement check: which user and app were checked, whether the check
 * passed, and a message.
 */
namespace lorlaVik.AutoCad
{
    public class EntitlementResult
    {
        public EntitlementResult()
        {
        }
        public string UserId { get; set; }
        public string AppId { get; set; }
        public bool IsValid { get; set; }
        public string Message { get; set; }
    }
}
