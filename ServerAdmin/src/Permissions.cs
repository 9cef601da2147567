/*
 * Maps player XUIDs to user groups and decides which commands each group may run, using lists from
 * the server config. readPermissions fills the group-to-XUIDs and group-to-commands tables, then
 * inverts the first into a per-XUID group. setGroup changes that per-XUID map, and writeGroups
 * rebuilds the group lists from it and saves them. When permissions are off nothing is loaded and
 * canIssueCommand allows everything.
 */
using System;
using System.Collections.Generic;

using Addon;

namespace ServerAdmin
{
    public class Permissions : CPlugin
    {
        private bool usePermissions;
        /// <summary>
        /// Group name mapped to a comma-separated XUID list, as stored in the config.
        /// </summary>
        Dictionary<String, String> userGroupDb = new Dictionary<string, string>();
        /// <summary>
        /// Group name mapped to comma-separated command names, or to a list containing *ALL*.
        /// </summary>
        Dictionary<String, String> groupCommands = new Dictionary<string, string>();
        /// <summary>
        /// XUID mapped to group name; this is the source for lookups and for writeGroups.
        /// </summary>
        Dictionary<String, String> userGroup = new Dictionary<string, string>();
        private List<String> userCmdList = new List<string>();

        public Permissions()
        {
            readPermissions();
        }

        public bool getPermEnabled()
        {
            return usePermissions;
        }

        public void setGroup(ServerClient issuer, String newGroup, ServerClient client)
        {
            String currGroup = getUserGroup(client.XUID);
            // newGroup takes the case of the configured group it names, so "admin" stores "Admin".
            foreach (String group in groupCommands.Keys)
            {
                if (group.ToLower().Equals(newGroup.ToLower())) newGroup = group;
            }
            if (currGroup.ToLower().Equals(newGroup.ToLower()))
            {
                TellClient(issuer.ClientNum, "That user is already in that group", true);
                return;
            }
            if (userGroup.ContainsKey(client.XUID))
            {
                userGroup.Remove(client.XUID);
            }
            // The change is saved to the config straight away by writeGroups.
            userGroup.Add(client.XUID, newGroup);
            writeGroups();
        }

        private void readPermissions()
        {
            if (!Boolean.TryParse(GetServerCFG("ServerAdmin", "usePermissions", "false"), out usePermissions))
            {
                // When parsing fails, usePermissions stays false, so the next check returns
                // without loading anything.
                ServerPrint("Error reading permissions settings, disabling permissions");
            }
            if (!usePermissions)
                return;
            char[] comma = { ',' };
            // Group names are split on commas and trimmed; the default gives Admin and User.
            String[] groups = GetServerCFG("Permission", "Usergroups", "Admin, User").Split(comma);
            foreach (String group in groups)
            {
                userGroupDb.Add(group.Trim(), GetServerCFG("Permission", group.Trim() + "_xuids", ""));
                groupCommands.Add(group.Trim(), GetServerCFG("Permission", group.Trim() + "_commands", ""));
            }

            foreach (KeyValuePair<String, String> entry in userGroupDb)
            {
                // XUIDs are split on commas without trimming, so the list must have no spaces
                // around its commas.
                String[] users = entry.Value.Split(comma);
                foreach (String user in users)
                {
                    // An XUID listed under two groups keeps the first group met during iteration,
                    // and the later one is only reported.
                    if (userGroup.ContainsKey(user))
                    {
                        ServerPrint("Error: The XUID:" + user + " is in multiple groups");
                    }
                    else
                    {
                        userGroup.Add(user, entry.Key);
                    }
                }
            }
        }

        public Boolean canIssueCommand(ServerClient client, String command)
        {
            if (!usePermissions)
                return true;

            // Unlisted XUIDs fall into the User group.
            String userGrp = getUserGroup(client.XUID);

            String cmds;                                        // try to grab the commands we are allowed to execute
            // A group with no commands entry, for example User when it is not among Usergroups,
            // can run nothing.
            if (!groupCommands.TryGetValue(userGrp, out cmds))  //dint find group
            {
                return false;
            }

            // This is a substring match, so *ALL* anywhere in the list grants every command.
            if (cmds.Contains("*ALL*"))
            {
                return true;
            }

            char[] comma = { ',' };
            String[] cmdList = cmds.Split(comma);
            foreach (String s in cmdList)
            {
                // The comparison ignores case, but entries are not trimmed: in "kick, ban" the
                // second entry is " ban" and does not match "ban".
                if (s.ToLower().Equals(command.ToLower()))
                {
                    return true;
                }
            }
            return false;
        }

        public String getUserGroup(String xuid)
        {
            // Default for XUIDs that are not in userGroup.
            String group = "User";
            if (userGroup.ContainsKey(xuid))
            {
                userGroup.TryGetValue(xuid, out group);
            }
            return group;
        }

        private void writeGroups()
        {
            // Rebuilt by inverting userGroup: for {x1:Admin, x2:Admin, x3:User} the result is
            // Admin "x1,x2" and User "x3".
            foreach (String group in new List<String>(userGroupDb.Keys))
            {
                userGroupDb[group] = "";//empty every group, so one left with no users is written empty
            }
            String groupUser;
            foreach (KeyValuePair<String, String> user in userGroup)//for each user in the userGroup
            {
                groupUser = "";
                if (userGroupDb.TryGetValue(user.Value, out groupUser))//i.e if the usergroup exists
                {
                    if (groupUser == "")
                    {
                        groupUser = user.Key;//group has no users
                    }
                    else
                    {
                        groupUser = groupUser + "," + user.Key;  //group has users
                    }
                    userGroupDb.Remove(user.Value);            //remove the old entry
                    userGroupDb.Add(user.Value, groupUser);    //add the new entry
                }
                else//if user not exist then just add the group
                {
                    userGroupDb.Add(user.Value, user.Key);//add the new entry
                }
            }

            foreach (KeyValuePair<String, String> entry in userGroupDb)
            {
                // Each rebuilt group's XUID list is written under its _xuids key.
                SetServerCFG("Permission", entry.Key + "_xuids", entry.Value); //overwrite old permissions
            }
        }
    }
}
