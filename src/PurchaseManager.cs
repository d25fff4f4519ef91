/*
 * Bridges Unibill store purchases to the game server and to in-game rewards. Init stores the scene
 * and starts Unibill. Once the biller reports ready, each completed purchase reaches
 * AddUserPurchase, which takes an order id and payload from the receipt, works out which coin or
 * feather pack was bought, and posts it to the server through HttpClientManager. The server reply
 * arrives on a callback that is queued onto the main thread through the scene, where the reward
 * action runs or the special-offer dialog completes. purchaseType and purchaseIndex carry the pack
 * chosen at request time over to that later reply.
 */
using MiniJSON;
using UnityEngine;
using System.Collections;
using System.Xml;
using System;
using System.Collections.Generic;

public class PurchaseManager {

	/// <summary>
	/// Created lazily by GetInstance. ClearInstance drops it, so the next call builds a fresh
	/// manager that needs Init again.
	/// </summary>
	private static PurchaseManager instance;
	private static readonly string id_suffix = "bird_";

	/// <summary>
	/// Set by Init. The main-thread callbacks dereference it, so Init must run before any purchase
	/// reply arrives.
	/// </summary>
	private GameScene gameScene;
	/// <summary>
	/// Pack kind and index of the purchase most recently sent. The reply handler reads them back
	/// when the server answers, so a later purchase overwrites what an earlier pending reply will
	/// see.
	/// </summary>
	private string purchaseIndex = string.Empty;
	private string purchaseType = "coin";

	private PurchaseManager() {		
	}

	public bool purchaseInitialised
	{
		set;
		get;
	}

	public static PurchaseManager GetInstance()
	{
		if( instance == null )
		{
			instance = new PurchaseManager();
		}
		
		return instance; 
	}	
	
	public static void ClearInstance()
	{
		instance = null;
	}

	public void Init( GameScene gScene ) 
	{
		this.gameScene= gScene;
		// The handler is attached before Initialise so it is already in place when the ready event
		// is raised.
		Unibiller.onBillerReady += OnBillerReady;
		Unibiller.Initialise();
	}	
	
	/// <summary>
	/// Handles the biller ready event.
	/// </summary>
	/// <param name="state">State.</param>
	public void OnBillerReady(UnibillState state) 
	{
		if (state == UnibillState.SUCCESS) 
		{
			this.purchaseInitialised = true;
		} 
		else 
		{
			this.purchaseInitialised = false;
		}

		// The completion handler is attached whether or not initialisation succeeded, and again on
		// every ready event this method receives.
		Unibiller.onPurchaseCompleteEvent += AddUserPurchase;
	}

	/// <summary>
	/// Adds the user purchase.
	/// </summary>
	/// <param name="obj">Object.</param>
	public void AddUserPurchase(PurchaseEvent obj) 
	{

        manager.HttpClientManager.RequestObject req = new manager.HttpClientManager.RequestObject();
        string itemId = obj.PurchasedItem.Id;

        string orderId = string.Empty;
        string pData = string.Empty;
        string pSignature = string.Empty;

        // Fills pData and pSignature from the receipt. orderId stays empty if the receipt cannot
        // be parsed.
        orderId = this.PurchaseItem(obj.PurchasedItem.receipt, ref pData, ref pSignature);

        // A purchase whose SKU equals the current special offer's SKU takes the offer path. The
        // receipt order id is replaced by the current Unix time, and only the offer id and SKU go
        // to the server.
        if (itemId.Equals(manager.SpecialOfferManager.GetInstance ().currOfferSku))
        {
            orderId = util.Util.GetUnixTimestamp (DateTime.Now).ToString ();
            req.onSuccess += (jsonObject) =>
            {
                GoogleCheckoutOfferCallbackHandle (jsonObject);
                req.Reset ();
            };
            manager.HttpClientManager.getInstance().OfferPurchase (orderId, manager.SpecialOfferManager.GetInstance ().currOfferData.OfferId, itemId, req);
        } 
        else
        {
            long tstamp = util.Util.GetUnixTimestamp (DateTime.Now);
            string reqType = "coin";
            int skuIndex = 0;
            bool skuFound = false;

            string[] coinSkus = DataManager.GetInstanse ().userData.configData.coin_skus;
            string[] featherSkus = DataManager.GetInstanse ().userData.configData.feather_skus;

            // Coin SKUs are searched first, then feather SKUs, and the position in the matching
            // array becomes the pack index. For example, an item equal to feather_skus[2] and
            // absent from coin_skus gives reqType "feather" and purchaseIndex "2". An unlisted SKU
            // falls through as "coin" with index 0.
            for (int i = 0; i < coinSkus.Length; i++)
            {
                if (coinSkus [i].Equals (itemId))
                {
                    skuIndex = i;
                    skuFound = true;
                    break;
                }
            }

            if (!skuFound)
            {
                for (int i = 0; i < featherSkus.Length; i++)
                {
                    if (featherSkus [i].Equals (itemId))
                    {
                        skuIndex = i;
                        skuFound = true;
                        reqType = "feather";
                        break;
                    }
                }	
            }

            this.purchaseType = reqType; 
            this.purchaseIndex = skuIndex.ToString ();
            
            req.onSuccess += (jsonObject) =>
            {
                GoogleCheckoutCallbackHandle (jsonObject);
                req.Reset ();
            };

            // pData and pSignature are the raw purchase JSON and its signature, and they stay
            // empty on the Amazon config path.
            manager.HttpClientManager.getInstance().GoogleCheckoutCallback (orderId, this.purchaseType, itemId, tstamp, pData, pSignature, req);
        }
	}	
			
	/// <summary>
	/// Extracts the order id from a store receipt. On the Amazon config the receipt JSON carries
	/// receiptId directly. Otherwise the receipt holds a "json" string and a "signature"; the json
	/// string is parsed a second time and its orderId is read. A failure such as a missing key or
	/// non-JSON input is logged locally and to the server. The method then returns what it gathered
	/// so far: an empty order id, possibly with purchaseData already set.
	/// </summary>
	public string PurchaseItem(string receiptData, ref string purchaseData, ref string purchaseSignature) 
	{
        string orderId = string.Empty;

        try
        {

            if (util.Constants.CONFIG_VERSION.Equals(util.Constants.AMAZON_CONFIG_VERSION))
            {
                IDictionary json = Json.Deserialize (receiptData) as IDictionary;
                orderId = json["receiptId"].ToString();
            }
            else
            {
                IDictionary json = Json.Deserialize (receiptData) as IDictionary;			
                purchaseData = json["json"].ToString();			
                purchaseSignature = json["signature"].ToString();
                IDictionary purchaseJson = Json.Deserialize (purchaseData) as IDictionary;				
                orderId = purchaseJson["orderId"].ToString();
            }
        }
        catch( System.Exception ex )
        {
            Debug.Log ("purchasemanager = " + ex.Message);
            manager.HttpClientManager.getInstance().SendLog("Exception in PurchaseManager: " + ex.Message);
        }

		return orderId;
	}	
	
	public string PurchaseItem(string receiptData, string url) 
	{
		string responseReceipt = string.Empty;

		return responseReceipt;
	}	

	/// <summary>
	/// Parses the receipt.
	/// </summary>
	/// <returns>The receipt.</returns>
	/// <param name="xmlString">Xml string.</param>
	private string ParseReceiptXML(string xmlString)
	{
		string xOrderId = string.Empty;
		XmlDocument xmlrecepit = new XmlDocument();
		// With no resolver set, external entities and DTDs referenced by the XML are not fetched.
		xmlrecepit.XmlResolver = null;
		xmlrecepit.LoadXml(xmlString);

		XmlElement documentElement = xmlrecepit.DocumentElement;
		// Each ProductReceipt element overwrites xOrderId, so the Id of the last one wins. With no
		// such element the result is empty.
		XmlNodeList itemList = documentElement.GetElementsByTagName("ProductReceipt");
		for (int i = 0; i < itemList.Count; i++)
		{
			xOrderId = itemList[i].Attributes["Id"].Value;
		}

		return xOrderId;
	}

	/// <summary>
	/// Googles the checkout callback handle on main thread.
	/// </summary>
	/// <param name="jsonObject">Json object.</param>
	private void GoogleCheckoutCallbackHandleOnMainThread(object jsonObject)
	{
		// The reply's "exist" flag is 0 when the purchase is new to the server, and any other
		// value grants nothing. A missing key or a non-numeric value throws here.
		IDictionary data = jsonObject as IDictionary;
		int existResult = int.Parse(data["exist"].ToString());
        if (existResult == 0)
        {					
			// Uses the pack kind and index that AddUserPurchase stored at request time.
			if( this.purchaseType.Equals("coin") )
			{
				ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_GET_PURCHASED_COIN, this.purchaseIndex, false);
			}
			else if( this.purchaseType.Equals("feather") )
			{
				ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_GET_PURCHASAED_FEATHER, this.purchaseIndex, false);			
			}
        }
	}

	/// <summary>
	/// Googles the checkout callback offer handle on main thread.
	/// </summary>
	/// <param name="jsonObject">Json object.</param>
	private void GoogleCheckoutCallbackOfferHandleOnMainThread(object jsonObject)
	{
        IDictionary data = jsonObject as IDictionary;

        // The loading screen is hidden on every reply, before the result is checked.
        manager.DialogManager.GetInstance().HideLoadingScreen();

        // This reply uses the key "exists". A reply without it, or with a non-zero value, leaves
        // the offer dialog untouched.
        if (data.Contains("exists"))
        {
            int existResult = int.Parse(data["exists"].ToString());
            if (existResult == 0)
            {
                gameScene.specialOfferDialog.PurchaseCompleted();
            }
        }
	}

	/// <summary>
	/// Googles the checkout callback handle.
	/// </summary>
	/// <param name="jsonObject">Json object.</param>
	private void GoogleCheckoutCallbackHandle(object jsonObject)
	{
		// Queues the handling through the scene's main-thread runner instead of running it inside
		// the HTTP callback, because the handler touches game actions and UI.
		gameScene.RunOnMainThread(new GlobalScene.Runnable(()=> 
		{
			GoogleCheckoutCallbackHandleOnMainThread(jsonObject);	
		}));
	}

	/// <summary>
	/// Googles the checkout offer callback handle.
	/// </summary>
	/// <param name="jsonObject">Json object.</param>
	private void GoogleCheckoutOfferCallbackHandle(object jsonObject)
	{
		gameScene.RunOnMainThread(new GlobalScene.Runnable(()=> 
		{
			GoogleCheckoutCallbackOfferHandleOnMainThread(jsonObject);	
		}));
	}
}
