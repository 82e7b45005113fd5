using UnityEngine;

//! An item that can be used for modification moves
//! See StockTransactionItems.cs
public interface IStockTransactionItem
{
    //
    // Properties
    //

    object Owner { get; }

    //
    // Methods
    //

    void Apply();
}
