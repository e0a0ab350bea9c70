// Stand-in for the Microsoft Graph v4 client (Microsoft.Graph 4.x; its Microsoft.Graph.Core 2.x is not served here):
// the members UserManager.GetAzureAdGroups and GetAzureADUserList call, over the in-memory GraphDirectory.
// It asks the credential for no token and makes no HTTP call.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Azure.Core;

namespace Microsoft.Graph
{
    public class GraphServiceClient
    {
        public GraphServiceClient(TokenCredential tokenCredential, IEnumerable<string> scopes)
        {
        }

        public GroupsRequestBuilder Groups
        {
            get { return new GroupsRequestBuilder(); }
        }

        public UsersRequestBuilder Users
        {
            get { return new UsersRequestBuilder(); }
        }
    }

    public class GroupsRequestBuilder
    {
        public GroupRequestBuilder this[string id]
        {
            get { return new GroupRequestBuilder(id); }
        }

        public CollectionRequest<Group> Request()
        {
            return new CollectionRequest<Group>(() => GraphDirectory.Groups.ToList());
        }
    }

    public class GroupRequestBuilder
    {
        private readonly string _id;

        public GroupRequestBuilder(string id)
        {
            _id = id;
        }

        public TransitiveMembersRequestBuilder TransitiveMembers
        {
            get { return new TransitiveMembersRequestBuilder(_id); }
        }
    }

    public class TransitiveMembersRequestBuilder
    {
        private readonly string _groupId;

        public TransitiveMembersRequestBuilder(string groupId)
        {
            _groupId = groupId;
        }

        public CollectionRequest<DirectoryObject> Request()
        {
            return new CollectionRequest<DirectoryObject>(() => GraphDirectory.TransitiveMembersOf(_groupId));
        }
    }

    public class UsersRequestBuilder
    {
        public UserRequestBuilder this[string id]
        {
            get { return new UserRequestBuilder(id); }
        }

        public CollectionRequest<User> Request()
        {
            return new CollectionRequest<User>(() => GraphDirectory.Users.ToList());
        }
    }

    public class UserRequestBuilder
    {
        private readonly string _id;

        public UserRequestBuilder(string id)
        {
            _id = id;
        }

        public UserRequest Request()
        {
            return new UserRequest(_id);
        }
    }

    public class UserRequest
    {
        private readonly string _id;

        public UserRequest(string id)
        {
            _id = id;
        }

        public Task<User> GetAsync()
        {
            User user = GraphDirectory.Users.FirstOrDefault(u => u.Id == _id);
            if (user == null)
            {
                // A missing id throws KeyNotFoundException from GetAsync itself, whereas the real
                // client raises a ServiceException with a not-found status when the request is
                // awaited.
                throw new KeyNotFoundException("Request_ResourceNotFound: no user with id '" + _id + "'.");
            }
            return Task.FromResult(user);
        }
    }

    public class CollectionRequest<T> where T : DirectoryObject
    {
        private readonly System.Func<List<T>> _source;
        private string _filter;

        public CollectionRequest(System.Func<List<T>> source)
        {
            _source = source;
        }

        public CollectionRequest<T> Filter(string query)
        {
            _filter = query;
            return this;
        }

        public Task<CollectionPage<T>> GetAsync()
        {
            List<T> items = _source();
            if (!string.IsNullOrEmpty(_filter))
            {
                List<KeyValuePair<string, string>> startsWith = GraphFilter.Parse(_filter);
                items = items.Where(item => GraphFilter.Matches(item, startsWith)).ToList();
            }
            // All matches come back in one page with no NextPageRequest, whereas the real service
            // splits large results into pages.
            CollectionPage<T> page = new CollectionPage<T>();
            page.AddRange(items);
            return Task.FromResult(page);
        }
    }

    public class CollectionPage<T> : List<T>
    {
    }
}
