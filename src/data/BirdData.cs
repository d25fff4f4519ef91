/*
 * Represents one owned bird built from a server JSON dictionary, with its stats, prices, age
 * stage, breeding timers and colour properties. The constructor turns raw values into typed
 * fields: stage strings map to the egg, teenage and adult constants through setAge, minute periods
 * become milliseconds, and adults get their scale adjusted. Helper methods convert age and gender
 * to strings, compute a discounted price, and check the species against lists in the DataManager
 * configuration. clone makes a copy of most fields, but the copy shares the colour lists with the
 * original.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using util;

namespace data
{
	public class BirdData: GlobalData
		,FlingerItemData
	{
        /// <summary>
        /// Gender codes are female 0 and male 1; they are compared against the gender field.
        /// </summary>
        public static readonly int female = 0;
        public static readonly int male = female + 1;

        /// <summary>
        /// Age stages are egg 1, teenage 2 and adult 3. An age of 0 matches none of them.
        /// </summary>
        public static readonly int egg = 1;
        public static readonly int teenage = egg + 1;
        public static readonly int adult = teenage + 1;

        /// <summary>
        /// Adults have their server scale divided by this value, so a scale of 0.4 becomes 0.8.
        /// </summary>
        public static readonly float BABY_SCALE = 0.5f;
        
        public UnityEngine.Texture texture ;
		public string userBirdId ;
		public string birdId ;
		public string name ;
		public string birthDate ;
        public int price ;//out of shop,gold price
        public int sellPriceCoins ;
        public int buyPriceFeather ;//feather pice out of shop
        public int sellPriceFeather ;//sellPriceFeather
        public long updatedAtMillis ;
		public long breedTimerUpdatedAtMillis ;
		public long updateBreedTimeMillis ;
		public string specie ;
		public string color ;
		public bool fromEmbed ;
		public int gender ;
		public float happy = 3.0f ;
		public float dirt = 2.0f ;
        public float hunger = 3.0f ;
        public string title;
        public int level = 1;
        
        public int maxValue = 100 ;
        public int salePercent;// 0-100
        public int sellExp;
        public int age ;		//age as int
        public int ageChangeTimeSeconds = 128 ; //age change time seconds
        public int breedPeriod ;
        public int teenPeriod ;
        public int eggPeriod ;
        public string birdTextureName;// the texture name we will use from the asset bundle  e.g : BABY_SPECIAL or MALE_RED_SCARLET
        public bool canBreed = true;
        public bool swimFlag ;

        public bool isResLaded = true;
        public bool isSpine = true;	//1,0
        
        public IList colours;//colours as list
        public IList baseColorsNames;//2 baseColorsNames as list coming from properties : {"base_colour_names":["blue","green"]}
        public int eggType ;//3


        public int    breedCategory;//   user_parrot_table le breed_category basically ayndaki kusun hangi kategoride olduunu gsteriyor
        //2 ise expert category 1 ise basic category 0 ise asla cift yapamiyor nad ayrmn
        public int    breedPriceCoins;//expert birid 1000 elmas gene ayndaki gibi hangi levela kadar
        public int capacity ;
        
        public float scale;

        public bool canShowNotification;
        public bool fromEgg;

        public string Url { get; set; }
        public string Path { get; set; }
        
        public BirdData()
		{
			
		}

		/// <summary>
		/// Keys read through the indexer are required and throw when missing, while keys read
		/// through Util.OptInt or OptLong are passed a default. Float fields are parsed with the
		/// invariant culture, so a dot decimal separator works under any device locale.
		/// </summary>
		public BirdData (IDictionary birdDataJson) 
		{
			userBirdId = birdDataJson ["user_parrot_id"].ToString ();
			birdId = (string)birdDataJson ["parrot_id"].ToString ();
			name = (string)birdDataJson ["name"].ToString ();
			gender = int.Parse (birdDataJson ["gender"].ToString ());
			maxValue =int.Parse ( birdDataJson ["max_value"].ToString ());

			happy =  float.Parse(Convert.ToString(birdDataJson ["happiness"], CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
			// hunger goes through int.Parse, so a fractional value such as 2.5 throws a
			// FormatException, unlike happiness and cleanness.
			hunger = int.Parse( birdDataJson ["hunger"].ToString ());//base_6_hours_ile_azalndan_dolu_mu_bos_mu
			birthDate = birdDataJson ["birthdate"].ToString ();
            // An unrecognised stage string leaves age at 0, which matches none of the stage
            // constants.
            string ageString = birdDataJson["stage"].ToString();
            setAge(ageString);
			canBreed = Util.OptInt(birdDataJson , "can_breed" , 0) != 0;//kus yumurta oldugunda ceviremiyoruz : 0 ise cevirilemiyor degilse ceviriliyoor
            sellExp  = Util.OptInt(birdDataJson, "sell_exp", 0);
			specie = (string)birdDataJson ["specie"].ToString ();
            level = Util.OptInt(birdDataJson, "level", 0);
            price = int.Parse(birdDataJson ["price"].ToString ());
            sellPriceCoins = int.Parse(birdDataJson ["sell_price_coins"].ToString ());
            buyPriceFeather = Util.OptInt(birdDataJson , "buy_price_feather" , 0);
            sellPriceFeather = Util.OptInt(birdDataJson , "sell_price_feather" , 0);
            
			salePercent = Util.OptInt(birdDataJson , "sele" , 0);
			// The age key fills ageChangeTimeSeconds; the stage itself comes from the stage key
			// read above.
			ageChangeTimeSeconds = int.Parse(birdDataJson ["age"].ToString ());
			color = birdDataJson ["colors"].ToString ();
            capacity = Util.OptInt(birdDataJson, "capacity", 1);
            // A colors value of "null" or "0", in any letter case, is replaced by birdId.
            if (color == null || string.Compare(color, "null", StringComparison.OrdinalIgnoreCase) == 0 ||
                string.Compare(color, "0", StringComparison.OrdinalIgnoreCase) == 0)
            {
                color = birdId;
            }


            dirt = float.Parse (Convert.ToString(birdDataJson ["cleanness"], CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);//base_10_seconds_ile_azalndan_dolu_mu_bos_mu
			// remain_breed_seconds is converted to milliseconds, so the default of 300 gives
			// 300000.
			updateBreedTimeMillis = Util.OptLong(birdDataJson , "remain_breed_seconds" , 300) * 1000;
			// Both timestamps start at the moment of parsing and are taken from the local clock.
			updatedAtMillis = Util.GetUnixTimestamp (DateTime.Now);
			breedTimerUpdatedAtMillis = Util.GetUnixTimestamp (DateTime.Now);

            // Periods arrive in minutes and are stored in milliseconds, so the default of 300
            // gives 18,000,000. The int multiplication overflows above 35,791 minutes.
            breedPeriod = Util.OptInt(birdDataJson , "breed_period" , 300) * 1000 * 60;//300 dakika : 5 saat
            eggPeriod = Util.OptInt(birdDataJson , "egg_period" , 300) * 1000 * 60;//300 dakika : 5 saat
            teenPeriod = Util.OptInt(birdDataJson , "teen_period" , 300) * 1000 * 60;//300 dakika : 5 saat
            

			
            // When the properties key is absent, colours and baseColorsNames stay null and eggType
            // stays 0.
            if(birdDataJson.Contains("properties")){
                IDictionary properti = (IDictionary)birdDataJson["properties"];
                colours = (IList)properti["colours"];
				baseColorsNames = (IList)properti["base_colour_names"];//2
				eggType = int.Parse(properti["egg_type"].ToString());//3
            }
            if (birdDataJson.Contains("spine"))
            {
                // A null spine value means false, and otherwise only 1 counts as spine. When the
                // key is missing, the field keeps its default of true.
                isSpine = birdDataJson["spine"] == null ? false : int.Parse(birdDataJson["spine"].ToString()) == 1;
            }

            // breedCategory and breedPriceCoins stay 0 when their keys are absent.
            if (birdDataJson.Contains("breed_category"))
            {
                breedCategory = int.Parse(birdDataJson["breed_category"].ToString());
            }
            if (birdDataJson.Contains("breed_price_coins"))
            {
                breedPriceCoins = int.Parse(birdDataJson["breed_price_coins"].ToString());
            }
            
            // scale is required. Only adults have it divided by BABY_SCALE; eggs and teenagers
            // keep the raw value.
            scale = float.Parse(Convert.ToString(birdDataJson["scale"], CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            if (age == adult)
            {
                scale = scale / ((float)BABY_SCALE);
            }
            
		}

        /// <summary>
        /// Looks up specie in the configuration's swimming list through the DataManager singleton,
        /// so userData.configData must already be set.
        /// </summary>
        public bool isSwimmingBirdSpecie() {
            if (DataManager.GetInstanse().userData.configData.swimmingBirdSpecie.Contains(specie)) {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Supplies the per-user id to the GlobalData base.
        /// </summary>
        public override string GetUserItemId() {
            return userBirdId;
        }

        /// <summary>
        /// Inverse of setAge. It returns null when age is not one of the three stage constants.
        /// </summary>
        public string getAgeAsString()
        {
            if (age == BirdData.egg)
            {
                return "egg";
            }
            else if (age == BirdData.teenage)
            {
                return "teenage";
            }
            else if (age == BirdData.adult)
            {
                return "adult";
            }

            return null;
        }
        /// <summary>
        /// Matching is exact and case-sensitive, and any other string leaves age unchanged.
        /// </summary>
        public void setAge(string ageString)
        {
            if (ageString.Equals("teenage"))
            {
                age = BirdData.teenage;
            }
            else if (ageString.Equals("egg"))
            {
                age = BirdData.egg;
            }
            else if (ageString.Equals("adult"))
            {
                age = BirdData.adult;
            }
        }

        /// <summary>
        /// Static form of setAge that returns int.MinValue for an unknown string instead of leaving
        /// a field untouched.
        /// </summary>
        public static int convertAge(string ageString) {

            if (ageString.Equals("teenage"))
            {
                return BirdData.teenage;
            }
            
            else if (ageString.Equals("egg"))
            {
                return BirdData.egg;
            }

            else if (ageString.Equals("adult"))
            {
                return BirdData.adult;
            }
            
            return int.MinValue;
        }

        public void setCanBreed(int canBreedInt)
        {
            canBreed = canBreedInt != 0;
        }

        /// <summary>
        /// Any gender other than male, including unexpected values, reports as female.
        /// </summary>
        public string getGenderString()
        {
            if (gender == BirdData.male)
            {
                return "male";
            }
            return "female";
        }
        
        /// <summary>
        /// Applies the same rule as getGenderString to a given code.
        /// </summary>
        public static string getGenderSting(int pGender)
        {
            if (pGender == BirdData.male)
            {
                return "male";
            }
            return "female";
        }

        //for discount
        public int getSalePrice()
        {
            // The gold price takes precedence; the feather price is used only when price is 0 or
            // below. The discounted value is truncated toward zero, so price 99 at salePercent 10
            // gives 89.1, returned as 89.
            if (price > 0)
            {
                return (int)(price - price * (salePercent / 100.0));
            }

            return (int)(buyPriceFeather - buyPriceFeather * (salePercent / 100.0));
            
        }


        //for discount
        public bool underSale()
        {
            // Any positive salePercent counts as a sale.
            if (salePercent > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Does the same lookup as isSwimmingBirdSpecie, but against the configuration's
        /// male/female species list.
        /// </summary>
        public bool IsMaleFemaleBirdSpecie() {
            if (DataManager.GetInstanse().userData.configData.maleFemaleBirdSpecie.Contains(specie)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// colours and baseColorsNames are assigned by reference, so the copy shares those lists
        /// with the original. Fields not assigned here, such as texture, salePercent, eggType, Url
        /// and Path, keep their declared defaults in the copy.
        /// </summary>
        public BirdData clone() {
            BirdData temp = new BirdData();

            temp.userBirdId = this.userBirdId;
            temp.birdId = this.birdId;
            temp.name = this.name;
            
            temp.age = this.age;
            temp.happy = this.happy;
            temp.dirt = this.dirt;
            temp.hunger = this.hunger;
            
            temp.birthDate = this.birthDate;
            temp.title = this.title;
            temp.level = this.level;
            
            temp.price = this.price;
            temp.sellPriceCoins = this.sellPriceCoins;
            temp.buyPriceFeather = this.buyPriceFeather;
            temp.sellPriceFeather = this.sellPriceFeather;
            temp.sellExp = this.sellExp;
            
            temp.maxValue = this.maxValue;
            temp.ageChangeTimeSeconds = this.ageChangeTimeSeconds;
            temp.canBreed = this.canBreed;
            
            temp.specie = this.specie;
            temp.birdTextureName = this.birdTextureName;
            temp.gender = this.gender;
            temp.color = this.color;
            temp.fromEmbed = this.fromEmbed;
            
            
            temp.updatedAtMillis = this.updatedAtMillis;
            temp.breedTimerUpdatedAtMillis = this.breedTimerUpdatedAtMillis;
            temp.updateBreedTimeMillis = this.updateBreedTimeMillis;

            temp.scale = this.scale;
            
            temp.eggPeriod = this.eggPeriod;
            temp.teenPeriod = this.teenPeriod;
            temp.breedPeriod = this.breedPeriod;

            temp.colours = this.colours;
            temp.breedCategory = this.breedCategory;
            temp.breedPriceCoins = this.breedPriceCoins;
            temp.isSpine = this.isSpine;
            
            temp.capacity = this.capacity;
            temp.baseColorsNames = this.baseColorsNames;
            
            return temp;
        }

    }

 
}
