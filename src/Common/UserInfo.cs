/*
 * Keeps the signed-in user's ids, permission names and deletion flag, copied from a server JSON
 * object by SetUserInfo, with the millisecond intervals that Worker waits between server queries.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace SAMQ2.Agent.Common
{
    public class UserInfo
    {
        public string company_no;
        public string user_no;
        public List<string> auth_list = new List<string>();
        public string agent_deletable_yn;

        public int default_interval = 5 * 60 * 1000;
        public int default_short_interval = 60 * 1000;
        public int heartbeat_interval = 5 * 60 * 1000;

        public DateTime current_time => DateTime.Now;

        public void SetUserInfo(JObject json)
        {
            company_no = (string)json["company_no"];
            user_no = (string)json["user_no"];
            // A reply without auth_list gives null from the indexer, so ToObject throws here;
            // missing string fields just become null.
            auth_list = json["auth_list"].ToObject<List<string>>();
            agent_deletable_yn = (string)json["agent_deletable_yn"];
        }
    }
}
