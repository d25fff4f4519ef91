/*
 * Represents one cage and the birds and items in it, parsed from server JSON. The constructor runs
 * a full parse when the JSON lists parrots and a light parse otherwise, and isLoaded records which
 * one ran. The counting and adding methods switch on isLoaded between the real lists and a stored
 * bird count. Query methods filter or count birds by colour, species, id, gender and capacity. Two
 * of them match bird hex colours against named HSV ranges from the shared configuration. A Timer
 * set up after a full parse lowers each item's claimTime on every completion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using util;

namespace data
{
	public class CageData {

		public string userCageId ;
		public string userId ;
		public string name ;
		public bool isDirty = false;
		public string title ;
		public string themePath  ;
		public bool themeFromEmbed ;
		public bool isChestEmpty ;
		public string themeId ;
		public bool isLoaded = false;
		/// <summary>
		/// Bird count reported while the cage is not loaded; addBirdData increments it in place of
		/// the list.
		/// </summary>
		int birdCountIfCageNotLoaded=0;
		public int maxBirdCount  ;
		public int width ;
		public int height ;
		
		/// <summary>
		/// Zero-based cage position, used to build default names such as Tank 1.
		/// </summary>
		public int index = 0;


		public string order  ;

		/// <summary>
		/// Gender codes that match BirdData.male and BirdData.female; getGenderComparison uses
		/// them.
		/// </summary>
		public int MALE = 1;
		public int FEMALE = 0;

		public bool isResLoaded ;

		public int exp = 0, level = 0;
		
		public Timer claimTimer;

		public CageData ()
		{
		}

		/// <param name="cageDataJson">Cage data json.</param>
		public CageData (IDictionary cageDataJson,int pIndex) 
		{
			// index must be set before init or initNotLoaded runs, since both use it for the
			// default name.
			index = pIndex;
			if (cageDataJson.Contains ("parrots")) {
				init (cageDataJson);
			} else {
				initNotLoaded (cageDataJson);
			}
		}

		/// <summary>
		/// Only init and getCageInfo build these lists, so on an unloaded cage they stay null.
		/// Callers must check isLoaded before using methods that loop over them without a null
		/// check.
		/// </summary>
		public IList<BirdData> birdDataList {get;set;}
		public IList<ItemData> itemDataList {get;set;}
		
		public IList<ItemData> GetItemDataList(){
			return itemDataList;
		}

		public void init(IDictionary cageJson){
			try{
				// isLoaded is set before any parsing. A failure later in the try is logged and
				// leaves the cage marked loaded, holding whatever fields were already filled.
				isLoaded=true;

				themeId = cageJson["current_theme"].ToString();
				maxBirdCount = Util.OptInt(cageJson ,"max_parrot",0);
				// cageChestMoneyIsUsed is passed 1 as its default, which reads as an empty chest.
				isChestEmpty = Util.OptInt(cageJson , "cageChestMoneyIsUsed" , 1) == 1;
				themeFromEmbed = Util.OptInt(cageJson , "from_embed" , 0) == 1;
				isDirty = int.Parse(cageJson["dirty"].ToString())==0?false:true;
				// An empty or missing name, or the literal text null, becomes Tank plus the
				// one-based index, so index 0 gives Tank 1.
				name = Util.OptString(cageJson , "name" , string.Empty).Equals(string.Empty)? "Tank "+(index+1):Util.OptString(cageJson , "name" , string.Empty);
				if (name.Equals("null")) {
					name = "Tank "+(index+1);
				}
				userId =  cageJson["user_id"].ToString();
				userCageId = cageJson["user_cage_id"].ToString();
				width = int.Parse(cageJson["screen_width"].ToString());
				height = int.Parse(cageJson["screen_height"].ToString());
				order = Util.OptString(cageJson , "cage_order" , "1");

				// items and parrots must be List<object> holding dictionaries. Each entry becomes
				// an ItemData or a BirdData through its JSON constructor.
				List<object> items = (List<object>)cageJson ["items"];
				itemDataList = new List<ItemData> ();
				for(int i =0;i<items.Count;i++){
					itemDataList.Add (new ItemData ((IDictionary)items[i]));
				}
				
				List<object> parrotList = (List<object>)cageJson ["parrots"];				
				birdDataList = new List<BirdData>();
				for(int j=0;j<parrotList.Count;j++){
					birdDataList.Add (new BirdData ((IDictionary)parrotList[j]));
				}
				exp = int.Parse(cageJson["exp"].ToString());
				level = int.Parse(cageJson ["level"].ToString());

				// Runs last so the timer handler finds itemDataList already built.
				SetTimerForClaimables();
			}catch(Exception e){
				UnityEngine.Debug.LogError("error in parsing cage json :" + e.StackTrace+" "+e.Message);
			}
		}
		/// <summary>
		/// Light parse for a cage whose contents were not sent: only the ids, name, order and
		/// counts are read, with 6 passed as the default for both counts. isLoaded stays false.
		/// </summary>
		public void initNotLoaded(IDictionary cageJson){
			try{
			maxBirdCount = Util.OptInt(cageJson ,"max_parrot",6);				
			
				birdCountIfCageNotLoaded = Util.OptInt(cageJson ,"cage_parrot_counts",6);

				userCageId = cageJson["user_cage_id"].ToString();

				name = Util.OptString(cageJson , "name" , string.Empty).Equals(string.Empty)? "Tank "+(index+1):Util.OptString(cageJson , "name" , string.Empty);

				order = Util.OptString(cageJson , "cage_order" , "1");
			}catch(Exception e){
				UnityEngine.Debug.Log("error in parsing cage json : "+e);
				}
		}

		/// <summary>
		/// Uses an exact, case-sensitive match on each bird's color string.
		/// </summary>
		public IList<BirdData> getBirdsByColor(string color){
			IList<BirdData> birdsByColor= new List<BirdData>();
			for(int i=0;i<birdDataList.Count;i++){
				if(birdDataList[i].color.Equals(color)){
					birdsByColor.Add (birdDataList[i]);
				}
			}

			return birdsByColor;
		}

		public IList<BirdData> getBirdsBySpecie(string specie) //caliyor
		{
			IList<BirdData> birdsBySpecie= new List<BirdData>();
			for(int i=0;i<birdDataList.Count;i++){
				if(birdDataList[i].specie.Equals(specie)){
					birdsBySpecie.Add (birdDataList[i]);
				}
			}
			
			return birdsBySpecie;
		}

		/// <summary>
		/// Matches the species-level birdId, not userBirdId, and returns the first such bird or
		/// null.
		/// </summary>
		public BirdData getBidDataById(string birdId)
		{
			for(int i=0;i<birdDataList.Count;i++){
				if(birdDataList[i].birdId.Equals(birdId)){
					return birdDataList[i];
				}
			}			
			return null;
		}

		/// <summary>
		/// Counts the birds that share the species-level birdId.
		/// </summary>
		public int getBirdCountById(string id)
		{
			int count = 0;
			for (int i = 0; i < birdDataList.Count; i++) {
				if (birdDataList [i].birdId.Equals (id)) {
					count++;
				}
			}
			return count;
		}
		
		public int GetBirdCountByColorCntAndSpecie(string specie,int colorCnt)
		{
			int count = 0;
		
			return count;
		}

        /// <summary>
        /// Maps a bird's hex colours onto the requested colour names, whose HSV ranges come from
        /// the configuration table. Each colour is turned into a hue in whole degrees and into
        /// saturation and brightness in whole percent, all truncated. A colour is kept only when it
        /// first matches a name not yet used; a colour whose first match is an already used name
        /// passes but is dropped. The result is null when some colour fits no name or some name
        /// gets no colour.
        /// </summary>
        public IList<object> GetUniqColursBySpecie(BirdData data, IList colourNames) {
            IList<object> colors = new List<object>();
            bool hasMultiColorService = false;
            bool foundColourPair = false;
            int cnt = 0;
            UnityEngine.Color32 color;
            int h, s, b;
            IDictionary<string, HsvRangeData> hsvRangeTable = DataManager.GetInstanse().userData.configData.hsvRangeTable;
            HsvRangeData hsvRange;
            IList<object> usedColorRangeList = new List<object>();
                for (int i = 0; i < data.colours.Count; i++)
                {
                    for (int j = 0; j < colourNames.Count; j++)
                    {
                        hasMultiColorService = false;
                        foundColourPair = false;
                        hsvRange = hsvRangeTable[colourNames[j].ToString()];
                        color = (UnityEngine.Color32)Util.HexToColor(data.colours[i].ToString());
                        HSBColor hsbColor = new HSBColor(color);
                        h = (int)(hsbColor.h * 360);
                        s = (int)(hsbColor.s * 100);
                        b = (int)(hsbColor.b * 100);
                        int max, min;
                        // A hue range ending at 360 or beyond wraps around. For a range of 340 to
                        // 380, the first test accepts 0 to 20 and the second accepts 340 to 380,
                        // so hues 340 to 359 and 0 to 20 pass.
                        if (hsvRange.range[0].max >= 360)
                        {
                            max = hsvRange.range[0].max - 360;
                            min = 0;
                        }
                        else {
                            max = hsvRange.range[0].max;
                            min = hsvRange.range[0].min;
                        }
                        if (h >= min && h <= max || (h >= hsvRange.range[0].min && h <= hsvRange.range[0].max))
                        {
                            if (s >= hsvRange.range[1].min && s <= hsvRange.range[1].max && b >= hsvRange.range[2].min &&
                                b <= hsvRange.range[2].max)
                            {
                                foundColourPair = true;
                                // Breaking on a used name stops the search for this colour while
                                // foundColourPair stays true, so the colour counts as matched
                                // without being added.
                                if (!usedColorRangeList.Contains(colourNames[j].ToString()))
                                {
                                    usedColorRangeList.Add(colourNames[j].ToString());
                                    hasMultiColorService = true;
                                }
                                else {
                                    break;
                                }
                            }
                        }
                        if (hasMultiColorService)
                        {
                            // cnt always equals i here, so this adds the colour being tested.
                            colors.Add(data.colours[cnt]);
                            break;
                        }
                    }
                    // A single colour that fits no requested range rejects the whole bird.
                    if (!foundColourPair) {
                        return null;
                    }
                    cnt++;
                }
            // Example: names blue and green with colours blue, blue, green add the first blue and
            // the green, use both names, and return those two colours. With only blue colours,
            // green stays unused and null is returned.
            int usedColorCnt = 0;//if all colors have a range in used colors
            for (int i = 0; i < colourNames.Count; i++)
            {
                for (int j = 0; j < usedColorRangeList.Count; j++)
                {
                    if (colourNames[i].Equals(usedColorRangeList[j]))
                    {//color range found from colors in bird
                        usedColorCnt++;
                        break;
                    }
                }
            }
            if (usedColorCnt != colourNames.Count) {//no valid color exist
                return null;
            }
            return colors;
        }

        /// <summary>
        /// Counts the non-egg birds of the given species whose picked colours are exactly as many
        /// as the requested names. Each name's range must also contain at least one of those picked
        /// colours. It uses the same HSV conversion and hue wrap as GetUniqColursBySpecie.
        /// </summary>
        public int GetBirdWithExactColorCnt(string specie, IList colours) {
            int cnt = 0;
            bool hasInvalidColor, hasResult;
            IList<object> uniqColorsBySpecie;
            IDictionary<string, HsvRangeData> hsvRangeTable = DataManager.GetInstanse().userData.configData.hsvRangeTable;
            HsvRangeData hsvRange;
            UnityEngine.Color32 color;
            int h, s, b;
            for (int i = 0; i < birdDataList.Count; i++)
            {
                if (birdDataList[i].age != BirdData.egg && birdDataList[i].specie.Equals(specie))
                {
                    uniqColorsBySpecie = GetUniqColursBySpecie(birdDataList[i], colours);
                    if (uniqColorsBySpecie != null && colours.Count == uniqColorsBySpecie.Count)
                    {
                        hasResult = false;
                        for (int j = 0; j < colours.Count; j++)
                        {
                            hasInvalidColor = false;
                            for (int k = 0; k < uniqColorsBySpecie.Count; k++)
                            {
                                hsvRange = hsvRangeTable[colours[j].ToString()];
                                color = (UnityEngine.Color32)Util.HexToColor(uniqColorsBySpecie[k].ToString());
                                HSBColor hsbColor = new HSBColor(color);
                                h = (int)(hsbColor.h * 360);
                                s = (int)(hsbColor.s * 100);
                                b = (int)(hsbColor.b * 100);
                                int max, min;
                                if (hsvRange.range[0].max >= 360)
                                {
                                    max = hsvRange.range[0].max - 360;
                                    min = 0;
                                }
                                else {
                                    max = hsvRange.range[0].max;
                                    min = hsvRange.range[0].min;
                                }
                                if (h >= min && h <= max || h >= hsvRange.range[0].min && h <= hsvRange.range[0].max)
                                {
                                    if (s >= hsvRange.range[1].min && s <= hsvRange.range[1].max &&
                                        b >= hsvRange.range[2].min && b <= hsvRange.range[2].max)
                                    {
                                        // hasInvalidColor turns true once any picked colour fits
                                        // the range for name j.
                                        hasInvalidColor = true;
                                    }
                                }
                            }
                            // A name with no fitting colour sets hasResult, and such a bird is not
                            // counted.
                            if (!hasInvalidColor)
                            {
                                hasResult = true;
                                break;
                            }
                        }
                        if (!hasResult)
                        {
                            cnt++;
                        }
                    }

                }
            }
            return cnt;
        }

        /// <summary>
        /// Uses the real list only after a full parse. Otherwise it returns the count from
        /// cage_parrot_counts, as adjusted by addBirdData.
        /// </summary>
        public int getBirdCount(){
			if (isLoaded) {
				return birdDataList.Count;
			}else {
				return birdCountIfCageNotLoaded;
			}
		}

		public void addBirdData(BirdData addingBirdData){
			if (isLoaded) {
				birdDataList.Add (addingBirdData);
			} else {
				birdCountIfCageNotLoaded++;
			}
		}
		
		/// <summary>
		/// On an unloaded cage the item is dropped, since no item list exists.
		/// </summary>
		public void addItemData(ItemData addingItemData){
			if (isLoaded) {
				itemDataList.Add (addingItemData);
			}
		}

		/// <summary>
		/// Builds a cage from a friend's cage JSON, including its items and birds. dirty,
		/// cageChestMoneyIsUsed, user_id and user_cage_id are cast to string, so a value stored as
		/// another type throws. Any failure is logged and the partly filled cage is still returned,
		/// never null.
		/// </summary>
		public static CageData getCageInfo(IDictionary friendJson){
			CageData temp = null;
			try{
				temp = new CageData();
				temp.isDirty = int.Parse( (string)friendJson["dirty"])==0?false:true;
				temp.isChestEmpty = int.Parse( (string)friendJson["cageChestMoneyIsUsed"])==1;
				temp.userId = (string)friendJson["user_id"];
				temp.userCageId = (string)friendJson["user_cage_id"];
				temp.width = int.Parse(friendJson["screen_width"].ToString());
				temp.height = int.Parse(friendJson["screen_height"].ToString());
				temp.themeFromEmbed = Util.OptInt(friendJson, "from_embed", 0) == 1;

				List<object> items = (List<object>)friendJson ["items"];
				temp.itemDataList = new List<ItemData>();
				
				for(int i =0;i<items.Count;i++){
					temp.itemDataList.Add (new ItemData ((IDictionary)items[i]));
				}
				
				List<object> parrots = (List<object>)friendJson ["parrots"];
				temp.birdDataList = new List<BirdData>();
				
				for(int j=0;j<parrots.Count;j++){
					temp.birdDataList.Add (new BirdData ((IDictionary)parrots[j]));
				}
			}catch(Exception e){
				UnityEngine.Debug.Log("error parsing get cage info : "+ e);
			}
			return temp;
		}

		//0 = female  1= male  -1 = equal
		public int getGenderComparison(){
			// Birds whose gender equals MALE count as male and every other gender as female. Equal
			// counts, including an empty cage, return -1. Otherwise the result is 0 when males
			// outnumber females and 1 when females do.
			int male=0;
			int female=0;
			for (int i =0 ;i<birdDataList.Count;i++ ) {
				if (birdDataList[i].gender == MALE) {
					male++;
				}else {
					female++;
				}
			}
			
			if (male>female) {
				return 0;
			} else if(female>male) {
				return 1;
			}
			
			return -1;
		}

		//specie/color icin degil : kus turu icin
		//BirdDataList kuslarinin "specie/color" degil birdId" sine gore
		public int getDifferentBirdCount(){
			// Counts distinct color and specie pairs by comparing each bird against the pairs
			// already kept, so red/1, red/1, blue/1 gives 2.
			int different = 0;
			IList<BirdData> tempList = new List<BirdData>();
			for(int i=0;i<birdDataList.Count;i++){
				BirdData temp = birdDataList[i];
				bool birdFound = false;
				for(int j=0;j<tempList.Count;j++){
					BirdData tempJ = tempList[j];
					if(tempJ.color.Equals(temp.color) && tempJ.specie.Equals(temp.specie)) {
						birdFound = true;
						break;
					}
				}
				if(!birdFound){
					different++;
					tempList.Add (temp);
				}
			}

			return different;			
		}

		//Hamsi icin
		public int GetFishesCntByCapacity(){
			// Sums capacity over all birds; each JSON bird's capacity is read with 1 passed as its
			// default.
			int cnt = 0;
			for (int i = 0; i < birdDataList.Count; i++) {
				cnt += this.birdDataList [i].capacity;
			}
			return cnt;
		}
		
		/// <summary>
		/// Parses each bird's specie as an int, so a non-numeric specie throws a FormatException. A
		/// null list gives 0.
		/// </summary>
		public int getBirdCount(int specie){
			if (birdDataList == null) {
				return 0;
			}
			int birdCount = 0;
			for (int i = 0; i < birdDataList.Count; i++) {
				BirdData bDat = birdDataList [i];
				if (int.Parse (bDat.specie) == specie) {
					birdCount++;
				}
			}
			
			return birdCount;
		}
		//ayni IDli kusu bir kez sayar. mesela parrotid =10  ise 10 tane olsa da 1
		public int getBirdTypeCount(){
			// Counts distinct birdId values, so ids 10, 10, 12 give 2. The first id seeds the set,
			// which is why the loop starts at index 1.
			if (birdDataList == null || birdDataList.Count == 0) {
				return 0;
			}
			string tempId =birdDataList[0].birdId;
			HashSet<string> seenIds = new HashSet<string> { tempId };
			int firstTempId = 1;
			int typeCount = 1;
			for (int i = firstTempId; i < birdDataList.Count; i++) {
				if (seenIds.Add (birdDataList[i].birdId)) {
					typeCount++;
				}
			}
			
			return typeCount;
		}
		
        /// <summary>
        /// Parses each itemId as an int for the comparison; a null list gives 0.
        /// </summary>
        public int getItemCount(int id)
        {
            if (itemDataList == null) {
                return 0;
            }
            int itemCount = 0;
            for (int i = 0; i < itemDataList.Count; i++) {
                ItemData itemData = itemDataList[i];
                if (int.Parse(itemData.itemId) == id) {
                    itemCount++;
                }
            }
            return itemCount;
        }

        public int getItemCount() {
            if (itemDataList != null) {
                return itemDataList.Count;
            }
            else {
                return 0;
            }
        }

		/// <summary>
		/// Each call creates a fresh Timer. Its handler lowers every item's claimTime by one on
		/// each completion and stops at 0.
		/// </summary>
		public void SetTimerForClaimables(){
			claimTimer = new Timer (1, true, true);

			claimTimer.completeTimerHandler += ()=>{
				for(int i  = 0 ; i<itemDataList.Count;i++){
					ItemData itD = itemDataList[i];
					if(itD.claimTime>0){
						itD.claimTime--;
					}

				}
			};
		}

        
	}
}
