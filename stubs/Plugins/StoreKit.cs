// Stands in for the iOS in-app purchase plug-in (StoreKitBinding, StoreKitManager, StoreKitProduct, StoreKitTransaction): a local store that sells nothing unless a test puts products on sale.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StoreKitProduct
{
	public string productIdentifier;
	public string price;
	public string currencySymbol;
}

/// <summary>
/// A purchase the store remembers.
/// </summary>
public class StoreKitTransaction
{
	public string productIdentifier;
}

/// <summary>
/// Calls into the store. Every answer comes back later through the StoreKitManager events, on a
/// following frame.
/// </summary>
public static class StoreKitBinding
{
	/// <summary>
	/// Stand-in only: the products the store sells, set by a test. While it is empty, payments
	/// cannot be made and no product is known.
	/// </summary>
	public static List<StoreKitProduct> ProductsForSale = new List<StoreKitProduct>();

	private static List<StoreKitTransaction> sSavedTransactions = new List<StoreKitTransaction>();
	private static List<string> sReceipts = new List<string>();

	public static bool canMakePayments()
	{
		return ProductsForSale.Count > 0;
	}

	/// <summary>
	/// Answers with productListReceived, holding the product if it is on sale.
	/// </summary>
	public static void requestProductData(string productIdentifier)
	{
		Debug.Log("StoreKitBinding.requestProductData(" + productIdentifier + ")");
		List<StoreKitProduct> products = ProductsForSale.FindAll(p => p.productIdentifier == productIdentifier);
		StoreKitManager.Later(delegate { StoreKitManager.RaiseProductListReceived(products); });
	}

	/// <summary>
	/// A product on sale is bought (purchaseSuccessful, with a receipt, and the transaction is
	/// saved); any other gives purchaseFailed.
	/// </summary>
	public static void purchaseProduct(string productIdentifier, int quantity)
	{
		Debug.Log("StoreKitBinding.purchaseProduct(" + productIdentifier + ", " + quantity + ")");
		if (!ProductsForSale.Exists(p => p.productIdentifier == productIdentifier))
		{
			StoreKitManager.Later(delegate { StoreKitManager.RaisePurchaseFailed("product not for sale: " + productIdentifier); });
			return;
		}
		StoreKitManager.Later(delegate
		{
			StoreKitTransaction transaction = new StoreKitTransaction();
			transaction.productIdentifier = productIdentifier;
			sSavedTransactions.Add(transaction);
			string receipt = "receipt-" + sReceipts.Count + "-" + productIdentifier;
			sReceipts.Add(receipt);
			StoreKitManager.RaisePurchaseSuccessful(productIdentifier, receipt, quantity);
		});
	}

	/// <summary>
	/// A receipt this store gave out is valid.
	/// </summary>
	public static void validateReceipt(string receipt, bool isTest)
	{
		Debug.Log("StoreKitBinding.validateReceipt(" + receipt + ", " + isTest + ")");
		if (sReceipts.Contains(receipt))
		{
			StoreKitManager.Later(delegate { StoreKitManager.RaiseReceiptValidationSuccessful(); });
		}
		else
		{
			StoreKitManager.Later(delegate { StoreKitManager.RaiseReceiptValidationFailed("unknown receipt"); });
		}
	}

	public static List<StoreKitTransaction> getAllSavedTransactions()
	{
		return new List<StoreKitTransaction>(sSavedTransactions);
	}
}

/// <summary>
/// Raises the store's answers as static events, on the main thread.
/// </summary>
public class StoreKitManager : MonoBehaviour
{
	public delegate void ProductListReceivedEventHandler(List<StoreKitProduct> products);

	public static event ProductListReceivedEventHandler productListReceived;
	public static event Action<string, string, int> purchaseSuccessful;
	public static event Action<string> purchaseFailed;
	public static event Action<string> purchaseCancelled;
	public static event Action<string> receiptValidationFailed;
	public static event Action receiptValidationSuccessful;

	/// <summary>
	/// Runs raise on the next frame, from a live manager; one is made if none exists.
	/// </summary>
	internal static void Later(Action raise)
	{
		StoreKitManager[] managers = FindObjectsOfType(typeof(StoreKitManager)) as StoreKitManager[];
		StoreKitManager manager;
		if (managers.Length > 0)
		{
			manager = managers[0];
		}
		else
		{
			GameObject go = new GameObject("StoreKitManager");
			DontDestroyOnLoad(go);
			manager = go.AddComponent<StoreKitManager>();
		}
		manager.StartCoroutine(RaiseNextFrame(raise));
	}

	private static IEnumerator RaiseNextFrame(Action raise)
	{
		yield return null;
		raise();
	}

	internal static void RaiseProductListReceived(List<StoreKitProduct> products)
	{
		if (productListReceived != null)
		{
			productListReceived(products);
		}
	}

	internal static void RaisePurchaseSuccessful(string productIdentifier, string receipt, int quantity)
	{
		if (purchaseSuccessful != null)
		{
			purchaseSuccessful(productIdentifier, receipt, quantity);
		}
	}

	internal static void RaisePurchaseFailed(string error)
	{
		if (purchaseFailed != null)
		{
			purchaseFailed(error);
		}
	}

	internal static void RaiseReceiptValidationSuccessful()
	{
		if (receiptValidationSuccessful != null)
		{
			receiptValidationSuccessful();
		}
	}

	internal static void RaiseReceiptValidationFailed(string error)
	{
		if (receiptValidationFailed != null)
		{
			receiptValidationFailed(error);
		}
	}
}
