/*
 * Dialog, placed as a child of an InventoryDirector, that shows a large version of a zoomable item
 * and returns the inventory to idle when closed. ZoomIn instantiates and centers the item's scene,
 * then pops up the dialog. Closing fires popup_hide, which runs ZoomOut to free the graphics and
 * remove that connection.
 */
using Godot;
using lanraro.scripts.autoload;
using lanraro.scripts.logic.inventorystate;
using lanraro.scripts.logic.mediators;
using lanraro.scripts.logic.types.item;
using C = lanraro.scripts.autoload.C;

namespace lanraro.scripts.fragments
{
    public class ItemZoomDialog : WindowDialog
    {
        private AudioStreamSample _unselectSound;
        
        private ZoomableItem item;
        private InventoryDirector inventoryDirector;

        public override void _Ready()
        {
            _unselectSound = ResourceLoader.Load<AudioStreamSample>(C.UnselectSlotSound);
            inventoryDirector = GetParent<InventoryDirector>();
        }

        public void ZoomIn(ZoomableItem zoomableItem)
        {
            item = zoomableItem;

            item.ZoomableGraphics = item.ZoomableScene.Instance();

            var sizeRect = GetRect().Size;
            // Centers the item at half the dialog size; for example, a 400 by 300 dialog puts it
            // at (200, 150).
            var itemPos = new Vector2(sizeRect.x / 2.0f, sizeRect.y / 2.0f);
                
            item.ZoomableGraphics.Set("position", itemPos);
            AddChild(item.ZoomableGraphics);
            Connect("popup_hide", this, nameof(ZoomOut));

            Popup_();
        }

        public void ZoomOut()
        {
            GetNode<SoundPlayer>(C.SoundPath).SetAndPlay(_unselectSound);
            
            item.ZoomableGraphics.QueueFree();
            item = null;
            // Disconnecting lets the next ZoomIn connect popup_hide again without a duplicate
            // connection.
            Disconnect("popup_hide", this, nameof(ZoomOut));
            
            inventoryDirector.StateInventory.ChangeState(inventoryDirector, InventoryIdle.GetInstance);
        }
    }
}
