using System.Collections.Generic;

/// <summary>
/// Discounted subscription products (registered with the App Store next to the A/B products).
/// A discount is activated by the offer screen, which is not part of this code, so none is active
/// here.
/// </summary>
public class DiscountManager
{
	public enum DiscountSegment { HALF_PRICE }

	public class DiscountProduct
	{
		public string ProductId;
	}

	private static DiscountManager sharedInstance;

	public Dictionary<DiscountSegment, DiscountProduct> products = new Dictionary<DiscountSegment, DiscountProduct>
	{
		{ DiscountSegment.HALF_PRICE, new DiscountProduct { ProductId = "subscription_monthly_half_price" } }
	};

	private DiscountProduct activeProduct = null;

	public static DiscountManager GetInstance()
	{
		if(sharedInstance == null)
		{
			sharedInstance = new DiscountManager();
		}
		return sharedInstance;
	}

	/// <summary>
	/// The active discount's product, or null when no discount is active.
	/// </summary>
	public DiscountProduct GetProduct()
	{
		return activeProduct;
	}
}
