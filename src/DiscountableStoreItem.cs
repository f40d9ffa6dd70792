/*
 * Store item whose soft currency price drops by a fixed fraction while IsOffer is set; the full
 * price stays available through OriginalPrice.
 */
using UnityEngine;

/// <summary>A store item that may have a discount.</summary>
public class DiscountableStoreItem : StoreItem
{
	/// <summary>Fraction of the soft currency cost taken off while on offer.</summary>
	[SerializeField]
	private float _softCurrencyDiscount;

	/// <summary>
	/// Is this storeitem in our offer list currently?
	/// </summary>
	private bool _isOffer;


			/// <summary>
			/// Gets the soft currency discount.
			/// </summary>
			public float SoftCurrencyDiscount
			{
				get { return _softCurrencyDiscount; }
			}


		/// <summary>
		/// Gets the cost in soft currency.
		/// </summary>
		public override int SoftCurrencyCost
		{
			// Example: a base price of 1000 with discount 0.25 gives 750, and a base of 999 gives
			// 749.25, rounded to 749; without the offer flag the base price is returned unchanged.
			get 
			{
			// offer is with discount
				if (_isOffer)
					return (Mathf.RoundToInt( base.SoftCurrencyCost * (1.0f - _softCurrencyDiscount)));
				else
					return (base.SoftCurrencyCost );
		
			}
		}

		/// <summary>
		/// Gets the undiscounted cost in soft currency.
		/// </summary>
		public float OriginalPrice
		{
			get 
			{ 
				return  base.SoftCurrencyCost ; 
			}
		}
		
		/// <summary>
		/// Gets or sets whether this item is currently on offer.
		/// </summary>
		public bool IsOffer
		{
			get 
			{ 
				return _isOffer;
			}
			set 
			{
				_isOffer = value;
			}

		}
}
