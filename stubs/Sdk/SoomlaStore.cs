// Stand-in for the Soomla store (Soomla.Store): no billing service is reachable, so every
// purchase answers cancelled (unpaid). Only a test may make the next purchase paid, through
// SoomlaStore.SetNextPurchasePaid(true); nothing in the game or the console host calls it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store
{
	public static class StoreEvents
	{
		/// <summary>
		/// Item id and developer payload of a paid purchase.
		/// </summary>
		public static event Action<string, string> OnMarketPurchase;
		/// <summary>
		/// Item id of a purchase the buyer did not pay.
		/// </summary>
		public static event Action<string> OnMarketPurchaseCancelled;
		public static event Action<int> OnUnexpectedStoreError;
		public static event Action OnBillingNotSupported;

		internal static void RaiseMarketPurchase(string itemId, string payload)
		{
			if (OnMarketPurchase != null) OnMarketPurchase(itemId, payload);
		}

		internal static void RaiseMarketPurchaseCancelled(string itemId)
		{
			if (OnMarketPurchaseCancelled != null) OnMarketPurchaseCancelled(itemId);
		}

		internal static void RaiseUnexpectedStoreError(int errorCode)
		{
			if (OnUnexpectedStoreError != null) OnUnexpectedStoreError(errorCode);
		}

		internal static void RaiseBillingNotSupported()
		{
			if (OnBillingNotSupported != null) OnBillingNotSupported();
		}
	}

	public static class SoomlaStore
	{
		/// <summary>
		/// Error code answered for an item the store does not sell.
		/// </summary>
		public const int ERROR_UNKNOWN_ITEM = 1;

		private static bool s_nextPurchasePaid = false;
		private static List<string> s_itemIds = new List<string>();

		public static bool Initialized { get; private set; }

		/// <summary>
		/// Opens the store with the ids of the items it sells.
		/// </summary>
		public static void Initialize(string[] itemIds)
		{
			s_itemIds = new List<string>(itemIds);
			Initialized = true;
			Debug.Log("Store: initialized with " + string.Join(", ", itemIds));
		}

		/// <summary>
		/// For tests only: the next purchase (one) answers paid.
		/// </summary>
		public static void SetNextPurchasePaid(bool paid)
		{
			s_nextPurchasePaid = paid;
		}

		public static void BuyMarketItem(string itemId, string payload)
		{
			if (!Initialized)
			{
				Debug.Log("Store: not initialized, billing not supported");
				StoreEvents.RaiseBillingNotSupported();
				return;
			}
			if (!s_itemIds.Contains(itemId))
			{
				Debug.Log("Store: unknown item " + itemId);
				StoreEvents.RaiseUnexpectedStoreError(ERROR_UNKNOWN_ITEM);
				return;
			}
			bool paid = s_nextPurchasePaid;
			s_nextPurchasePaid = false;
			if (paid)
			{
				Debug.Log("Store: " + itemId + " paid");
				StoreEvents.RaiseMarketPurchase(itemId, payload);
			}
			else
			{
				Debug.Log("Store: " + itemId + " not paid (cancelled)");
				StoreEvents.RaiseMarketPurchaseCancelled(itemId);
			}
		}
	}
}
