/*
 * Plain holder for a cage level's id, level, experience and nest count.
 */
using UnityEngine;
using util;
public class CageLevelData   {

	public int id ;
	public int level ;
	public int exp ;
	public int nestCount ;

	public CageLevelData(){
		
	}
}
