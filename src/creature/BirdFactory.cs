/*
 * A singleton factory that adds the AI component matching a bird's data. Eggs get EggBirdAI, or a
 * SpineEggBird initialised with egg type and colours. Adults get WalkingFishAI when their species
 * is in the walking list, and BirdAI otherwise.
 */
using System;
using creature;
using data;
using UnityEngine;
using util;

namespace creature
{
public class BirdFactory  {
    public static BirdFactory instance;

    BirdFactory()
	{
		
    }

    public static BirdFactory GetInstance()
    {
        if ( instance == null )
        {
            instance = new BirdFactory ();
        }
        return instance;
    }

    public void AddTrueComponent(GameObject birdGameObject, BirdData birdData)
    {
        if (birdData.age == BirdData.egg )
        {
            if (!birdData.isSpine)
            {
                birdGameObject.AddComponent("EggBirdAI");
            }
            else
            {
                birdGameObject.AddComponent<SpineEggBird>().InitSpineEgg(birdData.eggType, birdData.colours);
            }
        }
        else
        {
					bool isExist = false;
					// Scans the whole list without stopping early; the species string is compared
					// with Equals.
					for(int i=0 ; i<DataManager.GetInstanse().userData.configData.walkingBirdSpecie.Count ; i++)
					{
						if(DataManager.GetInstanse().userData.configData.walkingBirdSpecie[i].Equals(birdData.specie))
						{
							isExist = true;
						}
					}
					
					if(isExist)
		            	birdGameObject.AddComponent("WalkingFishAI");
					else
			            birdGameObject.AddComponent("BirdAI");
        }
    }
}
}
