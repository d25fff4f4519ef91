/*
 * Builds a friend entry from one of two server JSON shapes, then lets its cages be attached by
 * SetCages and looked up by user cage id. The constructor picks the shape by whether the key
 * "first_name" is present. SetCages must run before GetCageDataByUserCageId, which reads Cages.
 * Parse errors are logged rather than thrown.
 */
using System.Collections;
using System.Collections.Generic;

namespace data
{
    public class FriendData
    {

        public FriendData()
        {

        }

        public FriendData(IDictionary friendJson) // Json from server
        {
            try
            {

                // Entries with first_name carry uid, last_name and a picture; the other shape
                // carries user_id, a single name, and a club icon and club name, with LastName
                // forced to empty.
                if (friendJson.Contains("first_name"))
                {
                    Id = util.Util.OptString(friendJson, "uid", null);
                    FirstName = util.Util.OptString(friendJson, "first_name", null);
                    LastName = util.Util.OptString(friendJson, "last_name", null);
                    ThumbUrl = util.Util.OptString(friendJson, "pic_square", null);
                }
                else
                {
                    Id = util.Util.OptString(friendJson, "user_id", null);
                    FirstName = util.Util.OptString(friendJson, "name", null);
                    LastName = string.Empty;
                    ClubIcon = util.Util.OptString(friendJson, "icon", null);
                    ClubName = util.Util.OptString(friendJson, "clan_name", null);
                }

                // Read for both shapes; an exception earlier in the try skips these, leaving Level
                // and Experience at zero.
                Experience = util.Util.OptLong(friendJson, "experience", 0);
                Level = util.Util.OptInt(friendJson, "level", 0);
            }
            catch (System.Exception ex)
            {
                UnityEngine.Debug.LogError("error in parsing friendData json :" + ex.ToString());
            }
        }

        public string Id { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string ThumbUrl { get; set; }

        public string ClubIcon { get; set; }

        public string ClubName { get; set; }

        public int Level { get; set; }

        public long Experience { get; set; }

        public bool VisitedFlag { get; set; }

        public IList<CageData> Cages { get; set; }

        public void SetCages(IDictionary json)
        {
            Cages = new List<CageData>();
            List<object> jsonCages = (List<object>)json["cages"];

            for (int i = 0; i < jsonCages.Count; i++)
            {
                IDictionary jsonCage = (IDictionary)jsonCages[i];
                CageData cage = new CageData(jsonCage, i);
                Cages.Add(cage);
            }
            // The first cage is given the whole response dictionary, not only its own entry, so an
            // empty cages list throws here.
            Cages[0].init(json);
        }

        public CageData GetCageDataByUserCageId(string userCageId)
        {
            for (int i = 0; i < Cages.Count; i++)
            {
                CageData cage = Cages[i];
                // Equals is called on the argument, so a null userCageId throws; returns the first
                // matching cage, or null when none matches.
                if (userCageId.Equals(cage.userCageId))
                {
                    return cage;
                }
            }
            return null;
        }
    }
}
