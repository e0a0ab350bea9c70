/*
 * Plain data holder linking a user id to a JWT string and its creation date.
 */
using System;

namespace eWarehouse.Data.Local.Models
{
    public partial class TrnUserToken
    {
        public int UserTokenId { get; set; }
        public int UserId { get; set; }
        public string JwtToken { get; set; }
        public DateTime CreatedDate { get; set; }
    }
}
