/*
 * Builds LDAP objects from settings. GetDirectoryEntry binds to a path with the credentials in
 * LDAPParam. The searcher and the escaped filter both read filterVal, so callers set that property
 * first.
 */
using System.DirectoryServices;
using System.Text;
using eWarehouse.Model.Master;

namespace eWarehouse.Common
{
    // Active Directory access over LDAP (System.DirectoryServices).
    public class CodeSecurity
    {
        public string filterVal { get; set; }

        public DirectoryEntry GetDirectoryEntry(LDAPParam ldapParam)
        {
            return new DirectoryEntry(ldapParam.ldapPath, ldapParam.adUserName, ldapParam.adPassword);
        }

        public DirectorySearcher DirectorySearcher()
        {
            // filterVal is used here exactly as set. GetFilter returns the escaped form instead:
            // for example, a*(b) becomes a\2a\28b\29.
            return new DirectorySearcher(filterVal);
        }

        // Escapes filterVal for use inside an LDAP search filter (RFC 4515).
        public string GetFilter()
        {
            StringBuilder escaped = new StringBuilder();
            // A null filterVal throws here, while an empty one returns an empty string.
            foreach (char c in filterVal)
            {
                switch (c)
                {
                    case '\\': escaped.Append("\\5c"); break;
                    case '*': escaped.Append("\\2a"); break;
                    case '(': escaped.Append("\\28"); break;
                    case ')': escaped.Append("\\29"); break;
                    case '\0': escaped.Append("\\00"); break;
                    default: escaped.Append(c); break;
                }
            }
            return escaped.ToString();
        }
    }
}
