/*
 * Team-admin response over HttpResult, carrying one TeamInfo and an IsPayTeam flag. TeamInfo is
 * declared here in the Models namespace and holds the team, access key, admin password and admin
 * email as strings.
 */
namespace BarcodeServer.Models.Response
{
    public class TeamAdminGetRes : HttpResult
    {
        public TeamInfo TeamInfoAdmin { get; set; }
        public bool IsPayTeam { get; set; }
    }
}

namespace BarcodeServer.Models
{
    public class TeamInfo
    {
        public string Team { get; set; }
        public string AccessKey { get; set; }
        public string AdminPassword { get; set; }
        public string AdminEmail { get; set; }
    }
}
