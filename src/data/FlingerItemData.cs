/*
 * Settable URL and path pair for an item.
 */
using UnityEngine;

namespace data
{
	public  interface FlingerItemData
	{
		string Url { get;set;}
		string Path { get;set;}
		
	}
}
