/*
 * Connects the vacant house's touch areas to handlers through the manager's event registry. The
 * shelf, table and warehouse handlers open their close-up screens and then show text. The
 * warehouse door plays a sound and deactivates the door object, and closing the warehouse close-up
 * makes the door active again so it can be used once more. The back handler returns to the
 * floating-island town stage. Init must run before any handler, since they all use manager and
 * door.
 */
using UnityEngine;

namespace EscapeSystem.ObjReference
{
    public class VacantHouse : ObjReferenceInterface.ReferenceEvent, ObjReferenceInterface.IReference
    {
        BaseGameManager manager;
        IObjEvent door;

        /// <summary>
        /// When set, each of these delegates replaces the default common text for its close-up
        /// entirely.
        /// </summary>
        public ObjReferenceInterface.Event.Show table;
        public ObjReferenceInterface.Event.Show shelf;
        public ObjReferenceInterface.Event.Show warehouse;

        public void Init(BaseGameManager _manager)
        {
            manager = _manager;
            door = manager.GetUpScreen.GetUpObjEvent("空家の倉庫", "倉庫のドア");
            manager.GetCommonMethod.SetEvent("空家の棚", OnShelf);
            manager.GetCommonMethod.SetEvent("空家の机", OnTable);
            manager.GetCommonMethod.SetEvent("空家の倉庫", OnWarehouse);
            manager.GetCommonMethod.SetEvent("空家の倉庫ドア", OnWarehouseDoor);

            manager.GetCommonMethod.SetEvent("空家前に戻る", OnBack);

            var upobj = manager.GetUpScreen.GetUpObj("空家の倉庫");
            upobj.AddCloseEvent(WarehouseClose);
        }
        public void OnShelf()
        {
            manager.GetUpScreen.Show("空家の棚");
            OnTextShow_Shelf();
        }
        public void OnTable()
        {
            manager.GetUpScreen.Show("空家の机");
            OnTextShow_Table();
        }
        public void OnWarehouse()
        {
            manager.GetUpScreen.Show("空家の倉庫");
            OnTextShow_Warehouse();
        }
        public void OnWarehouseDoor()
        {
            AudioController.Play("家_倉庫の扉");
            door.IsActive = false;
        }

        public void OnBack()
        {
            AudioController.Play("UI_Btn");
            // Fog is turned back on only for scene IDs below 25: scene 24 sets it, scene 25 leaves
            // it as it was.
            if(SceneMerge.GetActiveSceneID() < 25)
                manager.GetBgEffect.IsFog = true;
            manager.GetBgObj.ActiveStage("浮島", "街");
            manager.GetUIManager.ToolBar.MovedLocation("浮島");
        }

        void OnTextShow_Table()
        {
            if (table != null)
            {
                table();
            }
            else
                manager.TextWindowShow("共通", "空き家の机アップ(通常)");
        }
        void OnTextShow_Shelf()
        {
            if (shelf != null)
            {
                shelf();
            }
            else
                manager.TextWindowShow("共通", "空き家の棚アップ(通常)");
        }
        void OnTextShow_Warehouse()
        {
            if (warehouse != null)
            {
                warehouse();
            }
            else
                manager.TextWindowShow("共通", "空き家の倉庫アップ(通常)");
        }
        void WarehouseClose()
        {
            if (!door.IsActive)
                door.IsActive = true;
        }
    }
}
