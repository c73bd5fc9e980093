using UnityEngine;
using System;
using Soomla.Store;

/// <summary>
/// Buys the gem packs through the store. One purchase runs at a time; its answer reaches the
/// matching callback on the next update.
/// </summary>
public class SoomlaIAPManager : Manager
{
	public static SoomlaIAPManager Instance {set; get;}

	private bool m_isPending = false;
	private ProductID m_product = ProductID.Size;
	private Action<ProductID> m_onSuccess = null;
	private Action<ProductID> m_onCancelled = null;
	private Action<ProductID> m_onStoreError = null;
	private Action<ProductID> m_onBillingNotSupported = null;
	// Set by the store's answer; the chosen callback runs on the next update.
	private bool m_hasAnswer = false;
	private Action<ProductID> m_answer = null;

	protected override void _Initialize(params object[] param)
	{
		Instance = this;

		StoreEvents.OnMarketPurchase += _OnMarketPurchase;
		StoreEvents.OnMarketPurchaseCancelled += _OnMarketPurchaseCancelled;
		StoreEvents.OnUnexpectedStoreError += _OnUnexpectedStoreError;
		StoreEvents.OnBillingNotSupported += _OnBillingNotSupported;

		string[] itemIds = new string[(int)ProductID.Size];
		for (int i = 0; i < itemIds.Length; i++)
		{
			itemIds[i] = _ItemID((ProductID)i);
		}
		SoomlaStore.Initialize(itemIds);
	}

	protected override bool _HasInitialized()
	{
		return Instance != null;
	}

	protected override void _Update(float dt)
	{
		if (!m_hasAnswer) return;

		Action<ProductID> answer = m_answer;
		ProductID product = m_product;
		_Clear();
		if (answer != null) answer(product);
	}

	protected override void _Dispose()
	{
		StoreEvents.OnMarketPurchase -= _OnMarketPurchase;
		StoreEvents.OnMarketPurchaseCancelled -= _OnMarketPurchaseCancelled;
		StoreEvents.OnUnexpectedStoreError -= _OnUnexpectedStoreError;
		StoreEvents.OnBillingNotSupported -= _OnBillingNotSupported;

		if (Instance == this) Instance = null;
	}

	/// <summary>
	/// Buys one product. onSuccess runs when it was paid; otherwise onCancelled (the buyer did not
	/// pay), onStoreError, onBillingNotSupported, or onBusy (another purchase is still running).
	/// </summary>
	public void PurchaseItem(ProductID product, object payload, Action<ProductID> onSuccess,
		Action<ProductID> onCancelled, Action<ProductID> onStoreError,
		Action<ProductID> onBillingNotSupported, Action<ProductID> onBusy)
	{
		if (m_isPending)
		{
			if (onBusy != null) onBusy(product);
			return;
		}

		m_isPending = true;
		m_product = product;
		m_onSuccess = onSuccess;
		m_onCancelled = onCancelled;
		m_onStoreError = onStoreError;
		m_onBillingNotSupported = onBillingNotSupported;

		SoomlaStore.BuyMarketItem(_ItemID(product), payload != null ? payload.ToString() : string.Empty);
	}

	private static string _ItemID(ProductID product)
	{
		return "gems_" + product.ToString().ToLower();
	}

	private void _OnMarketPurchase(string itemId, string payload)
	{
		if (m_isPending && itemId == _ItemID(m_product)) _SetAnswer(m_onSuccess);
	}

	private void _OnMarketPurchaseCancelled(string itemId)
	{
		if (m_isPending && itemId == _ItemID(m_product)) _SetAnswer(m_onCancelled);
	}

	private void _OnUnexpectedStoreError(int errorCode)
	{
		Debug.LogError("Store error " + errorCode);
		if (m_isPending) _SetAnswer(m_onStoreError);
	}

	private void _OnBillingNotSupported()
	{
		if (m_isPending) _SetAnswer(m_onBillingNotSupported);
	}

	private void _SetAnswer(Action<ProductID> answer)
	{
		// Only the first answer to a purchase counts.
		if (m_hasAnswer) return;

		m_hasAnswer = true;
		m_answer = answer;
	}

	private void _Clear()
	{
		m_isPending = false;
		m_product = ProductID.Size;
		m_onSuccess = null;
		m_onCancelled = null;
		m_onStoreError = null;
		m_onBillingNotSupported = null;
		m_hasAnswer = false;
		m_answer = null;
	}
}
