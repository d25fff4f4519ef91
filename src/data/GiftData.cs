/*
 * Reads a received gift's ids, type, times, sender and message from a server JSON dictionary into
 * properties. Any exception stops parsing at that field and is only logged, so the later
 * properties keep their defaults.
 */
using System.Collections;

namespace data
{
    public class GiftData
    {
        public GiftData(IDictionary giftsJson)
        {
            try
            {
                Id = util.Util.OptInt(giftsJson, "id", 0);
                Good_id = util.Util.OptInt(giftsJson, "good_id", 0);
                Type = util.Util.OptString(giftsJson, "type", null);
                ClaimTime = util.Util.OptInt(giftsJson, "claim_time", 0);
                ExpireTime = util.Util.OptInt(giftsJson, "expire_time", 0);
                SenderId = util.Util.OptString(giftsJson, "sender_id", null);
                Message = util.Util.OptString(giftsJson, "message", string.Empty);
                // Message and SenderName are forced to empty strings when OptString yields null,
                // so neither is null after a parse that gets this far.
                if (Message == null)
                {
                    Message = string.Empty;
                }

                SenderName = util.Util.OptString(giftsJson, "sender_name", null);
                if (SenderName == null)
                {
                    SenderName = string.Empty;
                }
            }
            catch (System.Exception ex)
            {
                UnityEngine.Debug.Log(ex.Message + " " + ex.StackTrace);
            }
        }

        public int Id { get; set; }

        public int Good_id { get; set; }

        public string Type { get; set; }

        public int ClaimTime { get; set; }

        public int ExpireTime { get; set; }

        public string SenderId { get; set; }

        public string SenderName { get; set; }

        public string Message { get; set; }
    }
}
