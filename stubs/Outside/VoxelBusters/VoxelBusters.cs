// Stand-in for VoxelBusters Cross-Platform Native Plugins (billing data types, address book contact, demo bases)
// plus StoreStandIn, the store the author's NativePlugins calls: it sells nothing unless a test pays for the next purchase.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
	public enum eBillingTransactionState { PURCHASED, FAILED, RESTORED, REFUNDED }
	public enum eBillingTransactionVerificationState { NOT_CHECKED, SUCCESS, FAILED }

	public class BillingProduct
	{
		public string Name { get; set; }
		public string ProductIdentifier { get; set; }
		public float Price { get; set; }
		public string LocalizedPrice { get; set; }
		public bool IsConsumable { get; set; }

		public static BillingProduct Create(string name, string productIdentifier, float price, string currencySymbol = "$", bool isConsumable = true)
		{
			return new BillingProduct { Name = name, ProductIdentifier = productIdentifier, Price = price,
				LocalizedPrice = currencySymbol + price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture), IsConsumable = isConsumable };
		}
	}

	public class BillingTransaction
	{
		public string ProductIdentifier { get; set; }
		public string TransactionIdentifier { get; set; }
		public DateTime TransactionDateLocal { get; set; }
		public eBillingTransactionState TransactionState { get; set; }
		public eBillingTransactionVerificationState VerificationState { get; set; }
		public string Error { get; set; }
	}

	public class AddressBookContact { }

	// The store behind the author's NativePlugins. Unpaid unless a test called PayNextPurchase() first.
	public static class StoreStandIn
	{
		static bool payNext;
		static int orders;
		static readonly HashSet<string> owned = new HashSet<string>();

		public static void PayNextPurchase() { payNext = true; }

		public static BillingProduct[] RequestProducts(params BillingProduct[] products)
		{
			Debug.Log("[Store] RequestProducts " + string.Join(", ", products.Select(p => p.ProductIdentifier + " " + p.LocalizedPrice)));
			return products.ToArray();
		}

		public static BillingTransaction Buy(BillingProduct product)
		{
			var t = new BillingTransaction { ProductIdentifier = product.ProductIdentifier, TransactionDateLocal = DateTime.Now };
			if (payNext) {
				payNext = false;
				t.TransactionState = eBillingTransactionState.PURCHASED;
				t.VerificationState = eBillingTransactionVerificationState.SUCCESS;
				t.TransactionIdentifier = "GPA.0000-0000-0000-" + (++orders).ToString("00000");
				if (!product.IsConsumable) owned.Add(product.ProductIdentifier);
			} else {
				t.TransactionState = eBillingTransactionState.FAILED;
				t.VerificationState = eBillingTransactionVerificationState.NOT_CHECKED;
				t.Error = "Payment not made";
			}
			Debug.Log("[Store] Buy " + product.ProductIdentifier + ": " + t.TransactionState + " " + t.TransactionIdentifier);
			return t;
		}

		// Only a paid non-consumable counts as owned.
		public static bool IsPurchased(BillingProduct product) { return product != null && owned.Contains(product.ProductIdentifier); }
	}
}

namespace VoxelBusters.NativePlugins.Demo
{
	public class NPDisabledFeatureDemo : MonoBehaviour { }
}

namespace VoxelBusters.Utility
{
	public class GUIScrollView : MonoBehaviour { }
}
