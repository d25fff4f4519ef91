/*
 * Holds one breeding record read from a JSON dictionary: the mother and father ids, the child's
 * ids, its pet and cage ids, the names, and whether an elixir was used. It also holds a
 * BirdProperties value for the mother, the father and the child. Each BirdProperties reads its
 * colour list and egg type from a nested properties dictionary, or is built straight from a list.
 */
using UnityEngine;
using System.Collections;
using util;
using System.Collections.Generic;
public class BreedLogData   {
	public string firstParentId ;//female -> mother
	public string secondParentId ;//male -> father
    public string birdsSpecie;
	public int userPetId ;
	public string parrotId ;
	public int petCurCageId ;
	public string name ;
	public string fatherName ;
	public string motherName ;
	public int elixirId= 0 ;//if 0 elixir is not used else elixir is used

	public BirdProperties motherProp ;
	public BirdProperties fatherProp ;
	public BirdProperties childProp ;


	public BreedLogData(){

	}

	/// <summary>
	/// Keys read through the indexer and ToString are required, so a missing key throws.
	/// user_parrot_id and user_cage_id go through int.Parse and also throw on non-numeric text.
	/// Only elixir_id is read through Util.OptInt, with 0 passed as its default.
	/// </summary>
	public BreedLogData(IDictionary curJsonObj) {
		firstParentId = curJsonObj["parrot_id_mother"].ToString();
		secondParentId = curJsonObj["parrot_id_father"].ToString();
		parrotId = curJsonObj["parrot_id"].ToString();
		userPetId = int.Parse(curJsonObj["user_parrot_id"].ToString());
		petCurCageId = int.Parse(curJsonObj["user_cage_id"].ToString());
		name = (string) curJsonObj["name"].ToString();
		elixirId =  Util.OptInt(curJsonObj,"elixir_id",0);
		motherProp =new BirdProperties((IDictionary)curJsonObj ["mother_properties"]) ;
		fatherProp =new BirdProperties((IDictionary)curJsonObj ["father_properties"]) ;
		childProp =new BirdProperties((IDictionary)curJsonObj ["properties"])  ;
        birdsSpecie = (string)curJsonObj["specie"].ToString();
        fatherName = (string)curJsonObj["father_name"].ToString();
        motherName = (string)curJsonObj["mother_name"].ToString();

	}

	/// <summary>
	/// Copies only the ids, cage, name and elixir fields. Specie, the parent names and the three
	/// BirdProperties keep their defaults in the copy.
	/// </summary>
	public BreedLogData clone() {
		BreedLogData temp = new BreedLogData();

		temp.firstParentId = this.firstParentId ;
		temp.secondParentId  = this.secondParentId;
		temp.parrotId = this.parrotId;
		temp.userPetId = this.userPetId;
		temp.petCurCageId = this.petCurCageId;
		temp.name = this.name;
		temp.elixirId = this.elixirId ;

		return temp;
	}

}


public struct BirdProperties{
	public IList<object> colors;
	public int eggType ;
    
    /// <summary>
    /// eggType is read with a default of 1 here. A null dictionary, or one without colours, yields
    /// an empty list. A colours value that is not a List&lt;object&gt; throws on the cast.
    /// </summary>
    public BirdProperties(System.Collections.IDictionary properties)
    {
        eggType = Util.OptInt(properties, "egg_type", 1);
        if (properties != null)
        {
            if (properties.Contains("colours"))
            {
                colors = (List<object>)properties["colours"];
            }
            else
            {
                colors = new List<object>();
            }
        }
        else
        {
            colors = new List<object>();
        }
	}
    
    /// <summary>
    /// The as cast leaves colors null when the list is not an IList&lt;object&gt;. eggType defaults
    /// to 0 here, unlike in the dictionary constructor.
    /// </summary>
    public BirdProperties(IList colors, int eggType = 0) {
		this.colors = colors as IList<object>;
        this.eggType = eggType;
	}
}
