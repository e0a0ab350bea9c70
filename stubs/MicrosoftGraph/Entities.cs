// Stand-in for the Microsoft Graph v4 client (Microsoft.Graph 4.x): the directory objects the code reads.
// MemberIds is the stand-in's own way to hold a group's direct members (user or group ids).
using System.Collections.Generic;

namespace Microsoft.Graph
{
    public class DirectoryObject
    {
        public string Id { get; set; }
    }

    public class Group : DirectoryObject
    {
        public string DisplayName { get; set; }
        public List<string> MemberIds { get; set; } = new List<string>();
    }

    public class User : DirectoryObject
    {
        public string DisplayName { get; set; }
        public string GivenName { get; set; }
        public string Mail { get; set; }
        public string UserPrincipalName { get; set; }
    }
}
