/*
 * Holds a store entry's name, description, price text, image number, position and item type, all
 * fixed at construction. onPurchaseAction is the only public field and can change later. The
 * constructor adds the optional callback with +=, so a null argument leaves the delegate null, and
 * invoking it then needs a null check.
 */
using System;

public class StoreUpgradeData {

    public Action onPurchaseAction;

    public enum StoreItemType {
        Price,
        Orbs,
        Gold
    }

    private string _name;
    private string _description;
    private string _price;

    private int _imgNum;
    private int _index;

    private StoreItemType _type;

    public StoreUpgradeData(string nName, string nDesc, string nPrice, int nImgNum, int nIndex, StoreItemType type, Action nOnPurchaseAction = null) {
        _name = nName;
        _description = nDesc;
        _price = nPrice;

        _imgNum = nImgNum;
        _index = nIndex;

        _type = type;

        onPurchaseAction += nOnPurchaseAction;
    }

    public string name {
        get { return _name; }
    }

    public string description {
        get { return _description; }
    }

    public string price {
        get { return _price; }
    }

    public int imgNum {
        get { return _imgNum; }
    }

    public int index {
        get { return _index; }
    }

    public StoreItemType type {
        get { return _type; }
    }
}
