// Amazon IAP v2 stand-in (com.amazon.device.iap.cpt): products load; every purchase answers FAILED (unpaid).
using System;
using System.Collections.Generic;
using StandIns;

namespace com.amazon.device.iap.cpt
{
	public class AmazonIapV2Impl
	{
		static AmazonIapV2Impl instance;

		public static AmazonIapV2Impl Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new AmazonIapV2Impl();
				}
				return instance;
			}
		}

		event Action<PurchaseResponse> purchaseListeners = delegate { };
		event Action<GetProductDataResponse> productDataListeners = delegate { };
		int requests;

		public void AddPurchaseResponseListener(Action<PurchaseResponse> listener)
		{
			purchaseListeners += listener;
		}

		public void AddGetProductDataResponseListener(Action<GetProductDataResponse> listener)
		{
			productDataListeners += listener;
		}

		/// <summary>
		/// Every SKU comes back as a $0.99 consumable titled by its SKU, and none comes back as
		/// unavailable; the Amazon store answers with each item's own data.
		/// </summary>
		public RequestOutput GetProductData(SkusInput input)
		{
			GetProductDataResponse response = new GetProductDataResponse();
			response.RequestId = "request-" + (++requests);
			response.Status = "SUCCESSFUL";
			response.ProductDataMap = new Dictionary<string, ProductData>();
			response.UnavailableSkus = new List<string>();
			foreach (string sku in input.Skus)
			{
				ProductData product = new ProductData();
				product.Sku = sku;
				product.ProductType = "CONSUMABLE";
				product.Price = "$0.99";
				product.Title = sku;
				product.Description = sku;
				product.SmallIconUrl = string.Empty;
				response.ProductDataMap[sku] = product;
			}
			StandInQueue.NextFrame(() => productDataListeners(response));
			return new RequestOutput { RequestId = response.RequestId };
		}

		/// <summary>
		/// No PurchaseReceipt is ever set on the response.
		/// </summary>
		public RequestOutput Purchase(SkuInput input)
		{
			PurchaseResponse response = new PurchaseResponse();
			response.RequestId = "request-" + (++requests);
			response.AmazonUserData = new AmazonUserData { UserId = "local-amazon-user", Marketplace = "US" };
			response.Status = "FAILED";
			StandInQueue.NextFrame(() => purchaseListeners(response));
			return new RequestOutput { RequestId = response.RequestId };
		}

		/// <summary>
		/// Does nothing here; the Amazon plugin reports the fulfillment result to the store.
		/// </summary>
		public void NotifyFulfillment(NotifyFulfillmentInput input)
		{
		}
	}

	public class RequestOutput
	{
		public string RequestId { get; set; }
	}

	public class SkuInput
	{
		public string Sku { get; set; }
	}

	public class SkusInput
	{
		public List<string> Skus { get; set; }
	}

	public class NotifyFulfillmentInput
	{
		public string ReceiptId { get; set; }
		public string FulfillmentResult { get; set; }
	}

	public class AmazonUserData
	{
		public string UserId { get; set; }
		public string Marketplace { get; set; }
	}

	public class PurchaseReceipt
	{
		public string ReceiptId { get; set; }
		public long CancelDate { get; set; }
		public long PurchaseDate { get; set; }
		public string Sku { get; set; }
		public string ProductType { get; set; }
	}

	public class PurchaseResponse
	{
		public string RequestId { get; set; }
		public AmazonUserData AmazonUserData { get; set; }
		public PurchaseReceipt PurchaseReceipt { get; set; }
		public string Status { get; set; }
	}

	public class ProductData
	{
		public string Sku { get; set; }
		public string ProductType { get; set; }
		public string Price { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }
		public string SmallIconUrl { get; set; }
	}

	public class GetProductDataResponse
	{
		public string RequestId { get; set; }
		public Dictionary<string, ProductData> ProductDataMap { get; set; }
		public List<string> UnavailableSkus { get; set; }
		public string Status { get; set; }
	}
}
