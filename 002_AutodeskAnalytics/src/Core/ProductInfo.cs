/*
 * A settable record of product identity that is handed to Service.StartUp and kept on the
 * lifecycle event; MasterId, ProductLineName and ProductIdProvider start with defaults, and the
 * other fields start null.
 */
namespace Autodesk.Analytics.Core
{
    public class ProductInfo
    {
        public string Name { get; set; }
        public string Id { get; set; }
        public string VersionString { get; set; }
        public string AppVersion { get; set; }
        public string Locale { get; set; }
        public string Platform { get; set; }
        public string BuildId { get; set; }
        public string ReleaseId { get; set; }
        public string MasterId { get; set; } = "Win64";
        public string ProductLineName { get; set; } = "DYN";
        public string ProductIdProvider { get; set; } = "upi1";
    }
}
