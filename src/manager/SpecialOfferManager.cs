/*
 * Keeps the user's special offers, treats the first one as the current offer and exposes its SKU
 * for PurchaseManager to match against purchases. A repeating timer lowers each offer's end date
 * by one every time it completes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using data;
using util;
using manager;
using UnityEngine;

namespace manager
{
    public class SpecialOfferManager
    {
        public string currOfferSku;
        public IList<OfferData> offerDataList = new List<OfferData>();        
        public OfferData currOfferData;
        public Timer offerTimer;        

        #region Singleton

        private static SpecialOfferManager instance = null;

        public static SpecialOfferManager GetInstance()
        {
            if (instance == null)
            {
                instance = new SpecialOfferManager();
            }

            return instance;
        }

        public SpecialOfferManager(){}

        public static void ClearInstance()
        {
            instance = null;
        }

        #endregion

        /// <summary>
        /// Appends to offerDataList rather than replacing it, so a second call adds more entries
        /// while the current offer stays the first. Expects a JSON array; any other input leaves
        /// offersJson null, and the loop throws.
        /// </summary>
        public void Init(System.Object userOffersJson)
        {
            IList<System.Object> offersJson = userOffersJson as List<System.Object>;

            for (int i = 0; i < offersJson.Count; i++)
            {
                offerDataList.Add(new OfferData(offersJson[i] as IDictionary));
            }

            if (OfferExists())
            {
                currOfferData = offerDataList[0];
                currOfferSku = currOfferData.rewardData.Sku;
                SetOffersTimer();
            }
        }

        public bool OfferExists()
        {
            if (offerDataList != null && offerDataList.Count != 0)
                return true;
            else
                return false;            
        }

        public void SetOffersTimer()
        {
            // Each call creates a new timer, and the handler is attached to that timer only.
            offerTimer = new Timer(1, true, true);
            offerTimer.completeTimerHandler += OnOffersTimerComplete;
        }

        public void OnOffersTimerComplete()
        {
            for (int i = 0; i < offerDataList.Count; i++)
            {
                // Every offer is decremented, not just the current one. Nothing here removes
                // offers that reach zero.
                offerDataList[i].EndDate--;
            }
        }
    }
}
