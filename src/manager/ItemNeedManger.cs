/*
 * Three fund types valued zero to two, plus a parameterless void callback delegate.
 */
using UnityEngine;
using util;
using data;
using constants;
using NativeDialogModes;
using UTNotifications;
using DG.Tweening;

namespace manager
{	
	public enum Funds
	{		
		FUND_TYPE_FEATHER = 0,
		FUND_TYPE_COIN = 1,
		FUND_TYPE_FOOD = 2,
	}
	
	public delegate void AvailableFundsCheckListner();
}
