/*
 * Holds one unlocked good, with a type, an id and a good id, built from values or from a JSON
 * object in which missing keys give 0 or null.
 */
namespace data {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using MiniJSON;
    using util;

    public class UserUnlockedGoodData {
        public UserUnlockedGoodData() { }
        
        public UserUnlockedGoodData (string type, int id, int goodId) {
            Type = type;
            Id = id;
            GoodId = goodId;
        }

        public UserUnlockedGoodData(IDictionary json) {
            Id = Util.OptInt (json, "id", 0);
            Type = Util.OptString (json, "type", null);
            GoodId = Util.OptInt (json, "good_id", 0);
        }

        public int Id {
            get;
            set;
        }

        public string Type {
            get;
            set;
        }

        public int GoodId {
            get;
            set;
        }

        /// <summary>
        /// Copies Type and GoodId from another record but keeps this record's Id.
        /// </summary>
        public void update(UserUnlockedGoodData curData) {
            Type = curData.Type;
            GoodId = curData.GoodId;
        }
    }
}
