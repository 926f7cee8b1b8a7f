// Stand-in for VoxelBusters Cross-Platform Native Plugins (billing data types, address book contact, demo bases)
// plus StoreStandIn, the store the author's NativePlugins calls: it sells nothing (every purchase goes unpaid).
using System;
using System.Linq;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
	public enum eBillingTransactionState { PURCHASED, FAILED }
	public enum eBillingTransactionVerificationState { NOT_CHECKED, SUCCESS }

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

	// The store behind the author's NativePlugins: no payment is ever made.
	public static class StoreStandIn
	{
		public static BillingProduct[] RequestProducts(params BillingProduct[] products)
		{
			Debug.Log("[Store] RequestProducts " + string.Join(", ", products.Select(p => p.ProductIdentifier + " " + p.LocalizedPrice)));
			return products.ToArray();
		}

		public static BillingTransaction Buy(BillingProduct product)
		{
			var t = new BillingTransaction { ProductIdentifier = product.ProductIdentifier, TransactionDateLocal = DateTime.Now };
			t.TransactionState = eBillingTransactionState.FAILED;
			t.VerificationState = eBillingTransactionVerificationState.NOT_CHECKED;
			t.Error = "Payment not made";
			Debug.Log("[Store] Buy " + product.ProductIdentifier + ": " + t.TransactionState + " " + t.TransactionIdentifier);
			return t;
		}

		// Only a paid non-consumable would count as owned.
		public static bool IsPurchased(BillingProduct product) { return false; }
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
