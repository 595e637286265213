/*
 * Request filter for headers by team, user and team-admin flag, plus a DateFrom to DateTo range
 * given as strings.
 */
namespace BarcodeServer.Models.Request
{
    public class BarcodeHeaderGetReq
    {
        public string Team { get; set; }
        public string User { get; set; }
        public bool IsTeamAdmin { get; set; }
        public string DateFrom { get; set; }
        public string DateTo { get; set; }
    }
}
