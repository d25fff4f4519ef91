/*
 * Carries out the player's clan actions against the server and keeps the cached clan data, the
 * clan dialog and the clan chat in step. Each server action builds a RequestObject whose onSuccess
 * callback moves to the main thread through the scene, hides the loading screen, checks the
 * response status and then updates DataManager's userData clan fields, the ClanInfo member panel
 * and ClanChatManager. removeMemberFromClan, addMemberToClan and setMemberRole apply membership
 * changes to the cached clan, and the two updateClanAndChatView methods rebuild the dialog and
 * chat after joining or leaving. The constructor reads the GameScene from the main camera, so the
 * object must first be requested while that scene is loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using data;
using UnityEngine;
using util;
namespace manager
{
    public class ClanManager
    {
        private static ClanManager instance;

        /**List of available for joining clans**/
        private List<ClanData> joinClanList = new List<ClanData>();

        /// <summary>
        /// Member panel that mirrors the clan's member list; callbacks add, remove and re-role its
        /// items alongside changes to ClanData.
        /// </summary>
        public ClanInfo clanInfo;

        private static HttpClientManager.RequestOnSuccess tm;

        /// <summary>
        /// Both the GameScene on Camera.main and the ClanInfo on the clan dialog's info panel must
        /// exist when the first GetInstance call runs.
        /// </summary>
        private ClanManager()
        {
            scene = ((Camera) Camera.main).GetComponent<GameScene>();
            clanInfo = scene.clanDialog.clanInfoPanel.GetComponent<ClanInfo>();
        }

        /// <summary>
        /// Static and set by the constructor; every callback uses it to run its work on the main
        /// thread.
        /// </summary>
        public static GameScene scene { get; set; }

        /// <summary>
        /// Lazily created; after ClearInstance the next call builds a new object and looks the
        /// scene up again.
        /// </summary>
        public static ClanManager GetInstance()
        {
            if (instance == null)
            {
                instance = new ClanManager();
            }
            return instance;
        }

        public static void ClearInstance()
        {
            instance = null;
        }

        /// <summary>
        /// Finds the current user's entry by user id and returns true only when that entry's role
        /// is owner; false when the user isn't listed or has another role.
        /// </summary>
        public bool isOwner(ClanData clanData)
        {
            bool isOwner = false;
            for (int i = 0; i < clanData.getMembersDataList().Count; i++)
            {
                if (DataManager.GetInstanse().userData.id.Equals(clanData.getMembersDataList()[i].userId))
                {
                    if (ClanMemberData.ROLE_OWNER.Equals(clanData.getMembersDataList()[i].role))
                    {
                        isOwner = true;
                        break;
                    }
                }
            }

            return isOwner;
        }

        /// <summary>
        /// Same scan as isOwner but for the co-owner role, so an owner gets false here.
        /// </summary>
        public bool isCoOwner(ClanData clanData)
        {
            bool isCoOwner = false;
            for (int i = 0; i < clanData.getMembersDataList().Count; i++)
            {
                if (DataManager.GetInstanse().userData.id.Equals(clanData.getMembersDataList()[i].userId))
                {
                    if (ClanMemberData.ROLE_CO_OWNER.Equals(clanData.getMembersDataList()[i].role))
                    {
                        isCoOwner = true;
                        break;
                    }
                }
            }

            return isCoOwner;
        }

        /// <summary>
        /// True only for the plain member role; owners and co-owners get false, so the three checks
        /// never overlap.
        /// </summary>
        public bool isMember(ClanData clanData)
        {
            bool isMember = false;
            for (int i = 0; i < clanData.getMembersDataList().Count; i++)
            {
                if (DataManager.GetInstanse().userData.id.Equals(clanData.getMembersDataList()[i].userId))
                {
                    if (ClanMemberData.ROLE_MEMBER.Equals(clanData.getMembersDataList()[i].role))
                    {
                        isMember = true;
                        break;
                    }
                }
            }

            return isMember;
        }

        /// <summary>
        /// The search text is URL-encoded before sending. The loading screen is hidden before the
        /// response is parsed, so it closes even when parsing fails. The clans array is turned into
        /// ClanData only to count the results for the search hint, while InitSearchList receives
        /// the raw response.
        /// </summary>
        public void searchClansByName(string text)
        {
            HttpClientManager.RequestObject searchClanRequestObject = new HttpClientManager.RequestObject();
            searchClanRequestObject.onSuccess += delegate(object jsonObject)
            {
                scene.RunOnMainThread(new GlobalScene.Runnable(() =>
                {
                    try
                    {
                        DialogManager.GetInstance().HideLoadingScreen();
                        IDictionary jsonData = (IDictionary) jsonObject;
                        ClanData item;
                        List<ClanData> searchedList = new List<ClanData>();
                        // A missing clans key or a value that isn't a list throws here and is
                        // caught and logged below, leaving the hint and list as they were.
                        IList<object> responseList = (List<object>) jsonData["clans"];
                        for (int i = 0; i < responseList.Count; i++)
                        {
                            item = new ClanData((IDictionary) responseList[i]);
                            searchedList.Add(item);
                        }

                        ClanDialog.instance.SetSearchHint(searchedList.Count);
                        ClanDialog.instance.InitSearchList(jsonObject);
                    }
                    catch (Exception e)
                    {
                        Debug.Log("Exception at searchClansByName" + e.Message + e.StackTrace);
                    }
                }));
            };
            HttpClientManager.getInstance().SearchClansByName(Util.UrlEncode(text), searchClanRequestObject);
        }


        /// <summary>
        /// Hides the dialog when one exists, then shows the edited toast when editMode is true and
        /// the created toast otherwise.
        /// </summary>
        private void closeClanDialog(bool editMode)
        {
            if (ClanDialog.instance != null)
            {
                ClanDialog.instance.Hide();
            }

            if (editMode)
            {
                Util.ShowToastMassage(StringsConstants.EDITED_CLAN, Color.white, Constants.TOAST_TIME);
            }
            else
            {
                Util.ShowToastMassage(StringsConstants.CREATED_CLAN, Color.white, Constants.TOAST_TIME);
            }
        }


        /// <summary>
        /// On an ok status the creator becomes owner of the clan built from clan_data, the dialog
        /// shows the room view and the chat is reset and started; any other status only hides the
        /// loading screen, with no message.
        /// </summary>
        public void createClan(string clanName, string clanSymbolId, string clanDescription, string clanTypeId,
            string requiredTrophies)
        {
            HttpClientManager.RequestObject createClansRequestObject = new HttpClientManager.RequestObject();
            createClansRequestObject.onSuccess += delegate(object jsonObject)
            {
                scene.RunOnMainThread(new GlobalScene.Runnable(() =>
                {
                    DialogManager.GetInstance().HideLoadingScreen();
                    IDictionary jsonData = (IDictionary) jsonObject;
                    if (jsonData["status"].ToString().Equals("ok"))
                    {
                        // The create action is sent before the dialog closes and before userData
                        // takes the new clan.
                        ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_CREATE_CLAN);
                        closeClanDialog(false);
                        DataManager.GetInstanse().userData.clanData =
                            new ClanData((IDictionary) jsonData["clan_data"]);
                        DataManager.GetInstanse().userData.clanRole = ClanMemberData.ROLE_OWNER;
                        if (ClanDialog.instance != null)
                        {
                            ClanDialog.instance.InitMyRoomView(false, null);
                            ClanDialog.instance.update = true;
                        }

                        // Timestamp set to "0" and list cleared before PreloadMessages, so the
                        // chat list holds only what is loaded from here on; the polling timer is
                        // started afterwards.
                        ClanChatManager.GetInstance().SetLastTimeStamp("0");
                        ClanChatManager.GetInstance().GetChatItemDataList().Clear();
                        ClanChatManager.GetInstance().PreloadMessages();
                        ClanChatManager.GetInstance().SetTimerForEventPooling();
                        GoalManager.getInstance().HandleGoal(GoalData.TYPE_JOIN_CHAT_ROOM, 0, 0);
                        scene.InitClubButtonExpBar();
                    }
                }));
            };
            HttpClientManager.getInstance().AddClanData(clanName, clanSymbolId, clanDescription, clanTypeId,
                requiredTrophies, createClansRequestObject);
        }

        /// <summary>
        /// The symbol id is prefixed with ClanData.FLAG, and that name is both sent and stored as
        /// the clan icon. Local fields change only on an ok status; requiredTrophies is parsed with
        /// int.Parse at that point, so it must be numeric text.
        /// </summary>
        public void editClan(string clanSymbolId, string clanDescription, int clanTypeId,
            string requiredTrophies)
        {
            string clanSymbolName = ClanData.FLAG + clanSymbolId;
            HttpClientManager.RequestObject editClansRequestObject = new HttpClientManager.RequestObject();
            editClansRequestObject.onSuccess += delegate(object jsonObject)
            {
                scene.RunOnMainThread(new GlobalScene.Runnable(() =>
                {
                    DialogManager.GetInstance().HideLoadingScreen();

                    IDictionary jsonData = (IDictionary) jsonObject;
                    if (jsonData["status"].ToString().Equals("ok"))
                    {
                        DataManager.GetInstanse().userData.clanData.clanTypeId = clanTypeId;
                        DataManager.GetInstanse().userData.clanData.description = clanDescription;
                        DataManager.GetInstanse().userData.clanData.icon = clanSymbolName;
                        DataManager.GetInstanse().userData.clanData.requiredRating = int.Parse(requiredTrophies);
                        // Clears the create form, then rebuilds the room view, info panel and chat
                        // from the edited clan.
                        ClanDialog.instance.ResetCreateView();
                        updateClanAndChatViewAfterJoin();
                    }
                }));
            };
            // Uses the current clan's id, so userData.clanData must be non-null when this is
            // called.
            HttpClientManager.getInstance().EditClanData(DataManager.GetInstanse().userData.clanData.clanId,
                clanSymbolName, clanDescription, clanTypeId, requiredTrophies, editClansRequestObject);
        }


        /// <summary>
        /// The loading screen is shown only when the target clan differs from the user's current
        /// one. On ok the returned member is added to the clan and the panel, the clan becomes the
        /// user's with the member role and the views are rebuilt; no_clan, full_clan, low_rating
        /// and banned_user each show a toast; any other status only hides the loading screen.
        /// </summary>
        public void joinClan(ClanData clanData)
        {
            string myClanId = DataManager.GetInstanse().userData.getClanId();
            if (!myClanId.Equals(clanData.clanId))
            {
                DialogManager.GetInstance().ShowLoadingScreen();
            }

            HttpClientManager.RequestObject joinClansRequestObject = new HttpClientManager.RequestObject();
            joinClansRequestObject.onSuccess += delegate(object jsonObject)
            {
                scene.RunOnMainThread(new GlobalScene.Runnable(() =>
                {
                    DialogManager.GetInstance().HideLoadingScreen();
                    IDictionary jsonData = (IDictionary) jsonObject;
                    if (jsonData["status"].ToString().Equals("ok"))
                    {
                        ClanMemberData newClanMember = new ClanMemberData((IDictionary) jsonData["clan_member"]);
                        // The clan passed in is updated in place and then stored as the user's
                        // clan, so the caller's object and userData share it.
                        clanData.addNewClanMember(newClanMember);
                        clanInfo.AddMemberItem(newClanMember);
                        DataManager.GetInstanse().userData.clanData = clanData;
                        DataManager.GetInstanse().userData.clanRole = ClanMemberData.ROLE_MEMBER;
                        updateClanAndChatViewAfterJoin();
                        DialogManager.GetInstance().HideLoadingScreen();
                        GoalManager.getInstance().HandleGoal(GoalData.TYPE_JOIN_CHAT_ROOM, 0, 0);
                    }
                    else if (jsonData["status"].ToString().Equals("no_clan"))
                    {
                        Util.ShowToastMassage(StringsConstants.NO_CLAN_MESSAGE, Color.white, Constants.TOAST_TIME);
                    }
                    else if (jsonData["status"].ToString().Equals("full_clan"))
                    {
                        Util.ShowToastMassage(StringsConstants.CLAN_IS_FULL, Color.white, Constants.TOAST_TIME);
                    }
                    else if (jsonData["status"].ToString().Equals("low_rating"))
                    {
                        // The message is filled with the requiredRating of the clan passed in.
                        Util.ShowToastMassage(string.Format(StringsConstants.LOW_LEVEL, clanData.requiredRating),
                            Color.white, Constants.TOAST_TIME_SLOW);
                    }
                    else if (jsonData["status"].ToString().Equals("banned_user"))
                    {
                        Util.ShowToastMassage(StringsConstants.HAVE_BEEN_BANNED, Color.white,
                            Constants.TOAST_TIME_SLOW);
                    }
                }));
            };
            // Sends the clan id, the user's id, first name and level, and a fixed "0".
            HttpClientManager.getInstance().JoinClan(clanData.clanId, DataManager.GetInstanse().userData.id,
                DataManager.GetInstanse().userData.firstName, DataManager.GetInstanse().userData.level, "0",
                joinClansRequestObject);
        }


        /// <summary>
        /// Sends a request only when the given clan is the user's current one. On success the
        /// response content isn't checked: chat pulling is stopped and the user is removed through
        /// removeMemberFromClan, which clears the clan fields and resets the views.
        /// </summary>
        public void leaveClan(ClanData clanData)
        {
            string myClanId = DataManager.GetInstanse().userData.getClanId();
            if (myClanId.Equals(clanData.clanId))
            {
                HttpClientManager.RequestObject leaveClansRequestObject = new HttpClientManager.RequestObject();
                leaveClansRequestObject.onSuccess += delegate(object jsonObject)
                {
                    scene.RunOnMainThread(new GlobalScene.Runnable(() =>
                    {
                        DialogManager.GetInstance().HideLoadingScreen();

                        ClanChatManager.GetInstance().RemovePullRequests();
                        removeMemberFromClan(DataManager.GetInstanse().userData.id);
                    }));
                };
                HttpClientManager.getInstance().LeaveClan(clanData.clanId, DataManager.GetInstanse().userData.id,
                    DataManager.GetInstanse().userData.firstName, DataManager.GetInstanse().userData.clanRole,
                    leaveClansRequestObject);
            }
        }

        /// <summary>
        /// One server call covers kick, ban, promote and demote, told apart by messageType. On ok
        /// the target is found by userId in the given clan: kick drops it, ban also records its id
        /// in bannedUsersList, and anything else assigns the new role. Chat messages are then
        /// updated from the response and the dialog hidden, which still happens when the target
        /// isn't found.
        /// </summary>
        public void promoteOrDemoteUser(ClanData clanData, ClanMemberData clanMemberData, string role,
            string messageType, string clanId)
        {
            HttpClientManager.RequestObject setRoleRequestObject = new HttpClientManager.RequestObject();
            setRoleRequestObject.onSuccess += delegate(object jsonObject)
            {
                scene.RunOnMainThread(new GlobalScene.Runnable(() =>
                {
                    DialogManager.GetInstance().HideLoadingScreen();

                    IDictionary jsonData = (IDictionary) jsonObject;
                    if (jsonData["status"].ToString().Equals("ok"))
                    {
                        for (int i = 0; i < clanData.getMembersDataList().Count; i++)
                        {
                            if (clanMemberData.userId.Equals(clanData.getMembersDataList()[i].userId))
                            {
                                if (messageType.Equals(ClanMemberData.ROLE_KICK))
                                {
                                    // The panel item is removed before RemoveAt so the same member
                                    // object is passed to the panel.
                                    clanInfo.RemoveMemberItem(clanData.getMembersDataList()[i]);
                                    clanData.getMembersDataList().RemoveAt(i);
                                    Util.ShowToastMassage(string.Format(StringsConstants.WAS_KICKED_OUT,
                                            clanMemberData.name),
                                        Color.white, Constants.TOAST_TIME);
                                }
                                else if (messageType.Equals(ClanMemberData.ROLE_BAN))
                                {
                                    clanInfo.RemoveMemberItem(clanData.getMembersDataList()[i]);
                                    clanData.bannedUsersList.Add(clanMemberData.userId);
                                    clanData.getMembersDataList().RemoveAt(i);
                                    Util.ShowToastMassage(string.Format(StringsConstants.WAS_BANNED,
                                            clanMemberData.name),
                                        Color.white, Constants.TOAST_TIME);
                                }
                                else
                                {
                                    // Role changes store the clan back into userData; when the
                                    // target is the current user, clanRole follows too.
                                    clanData.getMembersDataList()[i].role = role;
                                    clanInfo.UpdateItemRole(clanData.getMembersDataList()[i]);

                                    DataManager.GetInstanse().userData.clanData = clanData;
                                    if (messageType.Equals(ChatItemData.TYPE_DEMOTE))
                                    {
                                        Util.ShowToastMassage(
                                            string.Format(StringsConstants.WAS_DEMOTED, clanMemberData.name),
                                            Color.white, Constants.TOAST_TIME);
                                    }
                                    else if (messageType.Equals(ChatItemData.TYPE_PROMOTE))
                                    {
                                        Util.ShowToastMassage(
                                            string.Format(StringsConstants.WAS_PROMOTED, clanMemberData.name),
                                            Color.white, Constants.TOAST_TIME);
                                    }


                                    if (clanMemberData.userId.Equals(DataManager.GetInstanse().userData.id))
                                    {
                                        DataManager.GetInstanse().userData.clanRole = role;
                                    }
                                }

                                // Stops at the first match, which also keeps the loop off a list
                                // just shortened by RemoveAt.
                                break;
                            }
                        }

                        ClanChatManager.GetInstance().UpdateMessages(jsonData, false);
                        ClanDialog.instance.Hide();
                    }
                }));
            };
            // Sends the acting user's id and name, the target's id and name, the new role, the
            // message type, the clan id, the acting user's role and the chat's last timestamp.
            HttpClientManager.getInstance().SetRoleInClan(DataManager.GetInstanse().userData.id,
                clanMemberData.userId, DataManager.GetInstanse().userData.firstName,
                clanMemberData.name, role, messageType, clanId, DataManager.GetInstanse().userData.clanRole,
                ClanChatManager.GetInstance().GetLastTimeStamp(), setRoleRequestObject);
        }


        /// <summary>
        /// Removes the first member with this id. For the current user, clanRole becomes an empty
        /// string, clanData becomes null and the leave view is shown; for anyone else only the
        /// panel item is removed. Does nothing when the user has no clan or the id isn't found.
        /// </summary>
        public void removeMemberFromClan(string memberId)
        {
            if (DataManager.GetInstanse().userData.clanData != null)
            {
                List<ClanMemberData> memberDataList = DataManager.GetInstanse().userData.clanData.getMembersDataList();
                for (int i = 0; i < memberDataList.Count; i++)
                {
                    if (memberId.Equals(memberDataList[i].userId))
                    {
                        ClanMemberData item = memberDataList[i];
                        memberDataList.RemoveAt(i);
                        if (item.userId.Equals(DataManager.GetInstanse().userData.id))
                        {
                            DataManager.GetInstanse().userData.clanRole = string.Empty;
                            DataManager.GetInstanse().userData.clanData = null;
                            updateClanAndChatViewAfterLeave();
                        }
                        else
                        {
                            clanInfo.RemoveMemberItem(item);
                        }

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Ignores the current user's own id; otherwise userData.clanData must be non-null, since
        /// the member is appended to it and to the panel.
        /// </summary>
        public void addMemberToClan(ClanMemberData clanMemberData)
        {
            if (!clanMemberData.userId.Equals(DataManager.GetInstanse().userData.id))
            {
                DataManager.GetInstanse().userData.clanData.addNewClanMember(clanMemberData);
                clanInfo.AddMemberItem(clanMemberData);
            }
        }

        /// <summary>
        /// Sets the role of the first matching member and refreshes its panel item; for the current
        /// user clanRole is updated as well. Does nothing without a clan.
        /// </summary>
        public void setMemberRole(string memberId, string role)
        {
            if (DataManager.GetInstanse().userData.clanData != null)
            {
                List<ClanMemberData> memberDataList = DataManager.GetInstanse().userData.clanData.getMembersDataList();
                for (int i = 0; i < memberDataList.Count; i++)
                {
                    if (memberId.Equals(memberDataList[i].userId))
                    {
                        memberDataList[i].role = role;
                        clanInfo.UpdateItemRole(memberDataList[i]);
                        if (memberDataList[i].userId.Equals(DataManager.GetInstanse().userData.id))
                        {
                            DataManager.GetInstanse().userData.clanRole = role;
                        }

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Chat and ClanDialog are touched only when their instances exist, but scene must be set.
        /// Clears chat items and notifications, switches the dialog to the join view and refreshes
        /// the club button bar.
        /// </summary>
        public void updateClanAndChatViewAfterLeave()
        {
            if (Chat.instance != null)
            {
                Chat.instance.hideNotificationImage();
                Chat.instance.ClearAllChatItems();
            }

            if (ClanDialog.instance != null)
            {
                ClanDialog.instance.ActivateJoinView(true);
                ClanDialog.instance.RepositionControlButtons();
            }

            if (scene.notificationImage.gameObject.activeSelf)
            {
                scene.notificationImage.gameObject.SetActive(false);
            }

            scene.InitClubButtonExpBar();
        }

        /// <summary>
        /// Needs ClanDialog.instance to exist and reads userData.clanData for the info panel. The
        /// chat is reset the same way as in createClan: timestamp "0", list cleared, messages
        /// preloaded, polling timer started.
        /// </summary>
        public void updateClanAndChatViewAfterJoin()
        {
            ClanDialog.instance.InitMyRoomView(false, null);
            ClanDialog.instance.clanInfo.InitClanInfo(DataManager.GetInstanse().userData.clanData, false, true);
            ClanChatManager.GetInstance().SetLastTimeStamp("0");
            ClanChatManager.GetInstance().GetChatItemDataList().Clear();
            ClanChatManager.GetInstance().PreloadMessages();
            ClanChatManager.GetInstance().SetTimerForEventPooling();
            ClanDialog.instance.RepositionControlButtons();
            scene.InitClubButtonExpBar();
        }

        /// <summary>
        /// Returns 0 when the user's clan id is NO_CLAN_ID or no level data exists for the clan's
        /// level; otherwise the spin-upgrade boost for that level. Example: a user without a clan
        /// always gets 0.
        /// </summary>
        public int getClanBoostForSpinUpgrade()
        {
            int boostValue = 0;
            string myClanId = DataManager.GetInstanse().userData.getClanId();
            if (myClanId.Equals(UserData.NO_CLAN_ID))
            {
                return boostValue;
            }

            ClanLevelData clanLevelData =
                DataManager.GetInstanse().userData.GetClanLevelDataByLevel(DataManager.GetInstanse().userData
                    .clanData.clanLevel);
            if (clanLevelData != null)
            {
                boostValue = clanLevelData.getBoostValueByType(ClubBoostData.BOOST_TYPE_SPIN_UPGRADE);
            }

            return boostValue;
        }
    }
}
