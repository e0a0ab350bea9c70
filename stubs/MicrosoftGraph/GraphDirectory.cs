// Stand-in for the Microsoft Graph v4 client (Microsoft.Graph 4.x): the in-memory Azure AD directory that
// GraphServiceClient reads. A test or the example fills GraphDirectory.Groups and GraphDirectory.Users.
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Graph
{
    public static class GraphDirectory
    {
        public static List<Group> Groups { get; } = new List<Group>();
        public static List<User> Users { get; } = new List<User>();

        // Users and groups under the group, nested groups followed (each object once).
        public static List<DirectoryObject> TransitiveMembersOf(string groupId)
        {
            Group root = Groups.FirstOrDefault(g => g.Id == groupId);
            if (root == null)
            {
                throw new KeyNotFoundException("Request_ResourceNotFound: no group with id '" + groupId + "'.");
            }
            List<DirectoryObject> members = new List<DirectoryObject>();
            HashSet<string> seen = new HashSet<string> { root.Id };
            Queue<Group> pending = new Queue<Group>();
            pending.Enqueue(root);
            while (pending.Count > 0)
            {
                foreach (string memberId in pending.Dequeue().MemberIds)
                {
                    if (!seen.Add(memberId))
                    {
                        continue;
                    }
                    User user = Users.FirstOrDefault(u => u.Id == memberId);
                    if (user != null)
                    {
                        members.Add(user);
                        continue;
                    }
                    Group group = Groups.FirstOrDefault(g => g.Id == memberId);
                    if (group != null)
                    {
                        members.Add(group);
                        pending.Enqueue(group);
                    }
                }
            }
            return members;
        }
    }
}
