// Stands in for Voxel Busters Native Plugins billing (VoxelBusters.NativePlugins): no store here, so every purchase answers unpaid.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
	public enum eBillingTransactionState { PURCHASED, FAILED, RESTORED }

	public enum eBillingTransactionVerificationState { NOTCHECKED, SUCCESS, FAILED }

	[Serializable]
	public class BillingProduct
	{
		[SerializeField] string m_productIdentifier;
		[SerializeField] float m_price;
		[SerializeField] string m_localizedPrice;

		public string ProductIdentifier { get { return m_productIdentifier; } set { m_productIdentifier = value; } }
		public float Price { get { return m_price; } set { m_price = value; } }
		public string LocalizedPrice { get { return m_localizedPrice; } set { m_localizedPrice = value; } }
	}

	public class BillingTransaction
	{
		public string ProductIdentifier { get; set; }
		public eBillingTransactionState TransactionState { get; set; }
		public eBillingTransactionVerificationState VerificationState { get; set; }
		public DateTime TransactionDateUTC { get; set; }
		public DateTime TransactionDateLocal { get; set; }
		public string TransactionIdentifier { get; set; }
		public string TransactionReceipt { get; set; }
		public string Error { get; set; }
	}

	public class Billing
	{
		public delegate void RequestForBillingProductsCompletion(BillingProduct[] _regProductsList, string _error);
		public delegate void TransactionCompletion(BillingTransaction[] _transactions, string _error);

		public static event RequestForBillingProductsCompletion DidFinishProductsRequestEvent;
		public static event TransactionCompletion DidReceiveTransactionInfoEvent;

		static readonly HashSet<string> _boughtForTest = new HashSet<string>();

		// For tests only: marks a product as already bought (nothing in the game calls this).
		public static void MarkBoughtForTest(string productId)
		{
			_boughtForTest.Add(productId);
		}

		// For tests only: forgets those marks, as the tests do when they reset the engine.
		public static void ClearBoughtForTest()
		{
			_boughtForTest.Clear();
		}

		// The store answers on a later frame, as a real store does.
		public void RequestForBillingProducts(BillingProduct[] products)
		{
			// This stub echoes the given products back unchanged, unlike the plugin, which asks
			// the platform store for their details and prices.
			NPBinding.Post(delegate
			{
				if (DidFinishProductsRequestEvent != null) DidFinishProductsRequestEvent(products, null);
			});
		}

		public void RestoreCompletedTransactions()
		{
			NPBinding.Post(delegate
			{
				if (DidReceiveTransactionInfoEvent != null) DidReceiveTransactionInfoEvent(new BillingTransaction[0], null);
			});
		}

		/// <summary>
		/// Every purchase here fails with a fixed error and never reaches a store, unlike the
		/// plugin, which starts the platform's purchase flow.
		/// </summary>
		public void BuyProduct(string productId)
		{
			BillingTransaction transaction = new BillingTransaction();
			transaction.ProductIdentifier = productId;
			transaction.TransactionState = eBillingTransactionState.FAILED;
			transaction.VerificationState = eBillingTransactionVerificationState.NOTCHECKED;
			transaction.TransactionDateUTC = DateTime.UtcNow;
			transaction.TransactionDateLocal = DateTime.Now;
			transaction.Error = "Billing is not available on this device.";
			NPBinding.Post(delegate
			{
				if (DidReceiveTransactionInfoEvent != null) DidReceiveTransactionInfoEvent(new BillingTransaction[] { transaction }, transaction.Error);
			});
		}

		public bool IsProductPurchased(string productId)
		{
			return _boughtForTest.Contains(productId);
		}
	}
}
