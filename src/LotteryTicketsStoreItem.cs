/*
 * Adds _amount tickets per unit bought, so 5 × 3 units adds 15, and always reports success.
 */
using UnityEngine;

public class LotteryTicketsStoreItem : StoreItem {

  [SerializeField] int _amount = 5;
  public int Amount {
    get {
      return _amount;
    }
  }

  public override bool Apply(int quantity) {
    App.User.LotteryTickets += _amount * quantity;
    return true;
  }

}
