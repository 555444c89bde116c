/*
 * Sets up the bag screen: a BagView with multi-select, four sort tags and a discard button, plus
 * an ItemDetailView for the selected item. Picking an item or changing the tag refreshes the
 * detail panel, which is hidden when nothing is selected. Discarding removes items through
 * ItemSystem and then re-applies the current sort tag so the list shows the change.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Alchemy;
public class TotalBagView : MonoBehaviour
{
    public BagView bagView;
    public ItemDetailView itemDetailView;
    public Button btnExit;

    public void InitViewLogic()
    {
        InitChildView();
        InitEvent();
        FormatView();
    }
    
    void InitChildView()
    {
        bagView.InitViewLogic();
        itemDetailView.InitViewLogic();
        itemDetailView.gameObject.SetActive(false);
        bagView.gameObject.SetActive(true);
        bagView.SetBtnSelectShow(false);
        bagView.SetRootItemInfoDisplayShow(false);
        bagView.SetSortInteract(true);
        bagView.SetSortTag(new List<Item.TagEnum>() { Item.TagEnum.Total, Item.TagEnum.Material, Item.TagEnum.HalfFinishedProduct, Item.TagEnum.FinishedProduct });
        bagView.SetBtnSelectShow(false);
        bagView.canMultSelect = true;
        // Both RemoveItemIndex overloads are passed: one takes a single index, the other a list of
        // indices from multi-select.
        bagView.AddExtraButton("Delt", "弃", RemoveItemIndex, RemoveItemIndex);
    }
    

    void InitEvent()
    {
        bagView.itemClickFun += ClickItem;
        // ClickItem ignores its argument and reads the selection from the bag, so any value works
        // here.
        bagView.tagSelectFun += (delegate { ClickItem(0); });
        btnExit.onClick.AddListener(ViewManager.Instance.OpenBeginView);
    }

    void FormatView()
    {
        bagView.btnSelect.gameObject.SetActive(false);
    }

    void ClickItem(int index)
    {

        Item item = bagView.GetSelectItem();

        if (item == null)
        {
            itemDetailView.gameObject.SetActive(false);
            return;
        }
        itemDetailView.gameObject.SetActive(true);
        itemDetailView.UpdateItem(item);
    }

    public void OpenView()
    {
        bagView.ResetSelectIndex();
        bagView.ClickSortTag(0);
        itemDetailView.gameObject.SetActive(false);
    }

    void RemoveItemIndex(int index)
    {
        // The index refers to the currently sorted view, so it is resolved to an item before
        // removal.
        Item removeItem = bagView.GetItemInSortBag(index);
        ItemSystem.Instance.BagRemoveItem(removeItem);
        bagView.ClickSortTag(bagView.GetSelectSortIndex());
    }

    void RemoveItemIndex(List<int> indexList)
    {
        // Every index is resolved to an item before any removal runs, so all lookups use the same
        // sorted list.
        List<Item> removeItemList = new List<Item>();
        foreach(int index in indexList)
        {
            removeItemList.Add(bagView.GetItemInSortBag(index));
        }
        foreach(Item removeItem in removeItemList)
        {
            ItemSystem.Instance.BagRemoveItem(removeItem);
        }
        bagView.ResetMultSelectIndex();
        bagView.ClickSortTag(bagView.GetSelectSortIndex());
    }
}
