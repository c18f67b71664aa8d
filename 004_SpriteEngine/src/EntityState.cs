/*
 * Holds one entity's runtime state: position, frame size, animation counters, flip flags, layer
 * order, an id and a dead flag. It reaches its shared data in two steps: EntityPropsIndex selects
 * an entity asset in AssetManager.EntityAssets, and that asset's SpriteIndex selects the sprite in
 * AssetManager.SpriteAssets. The move box and anchor lookups hand off to that sprite asset.
 */
using LitJson;
using Sprite;

namespace SpriteEngine
{
    public class EntityState : SpriteObject
    {
        /// <summary>
        /// Every lookup method below indexes AssetManager.EntityAssets with this value, so it must
        /// point at a loaded entity asset first; the default 0 selects the first entry.
        /// </summary>
        public int EntityPropsIndex = 0;
        public EntityReference UpdateParent = new EntityReference();
        public int EntityIndex = 0;

        private int m_x_pos = 0;
        private int m_y_pos = 0;
        private int m_frame_width = 0;
        private int m_frame_height = 0;
        private int m_updater_index = 0;
        private int m_anim_index = 0;
        private int m_anim_frame = 0;
        private int m_anim_frame_delay = 0;
        private bool m_flip_x = false;
        private bool m_flip_y = false;
        private int m_layer_order = 0;
        private ulong m_guid = 0;
        private bool m_dead = false;

        public int XPos
        {
            get { return m_x_pos; }
            set { m_x_pos = value; }
        }
        public int YPos
        {
            get { return m_y_pos; }
            set { m_y_pos = value; }
        }
        public int FrameWidth
        {
            get { return m_frame_width; }
            set { m_frame_width = value; }
        }
        public int FrameHeight
        {
            get { return m_frame_height; }
            set { m_frame_height = value; }
        }
        public int UpdaterIndex
        {
            get { return m_updater_index; }
            set { m_updater_index = value; }
        }
        public int AnimIndex
        {
            get { return m_anim_index; }
            set { m_anim_index = value; }
        }
        public int AnimFrame
        {
            get { return m_anim_frame; }
            set { m_anim_frame = value; }
        }
        public int AnimFrameDelay
        {
            get { return m_anim_frame_delay; }
            set { m_anim_frame_delay = value; }
        }
        public bool FlipX
        {
            get { return m_flip_x; }
            set { m_flip_x = value; }
        }
        public bool FlipY
        {
            get { return m_flip_y; }
            set { m_flip_y = value; }
        }
        public int LayerOrder
        {
            get { return m_layer_order; }
            set { m_layer_order = value; }
        }
        public ulong GUID
        {
            get { return m_guid; }
            set { m_guid = value; }
        }
        /// <summary>
        /// A plain stored flag that callers set; nothing in this class sets or reads it.
        /// </summary>
        public bool IsDead
        {
            get { return m_dead; }
            set { m_dead = value; }
        }

        public void Destroy(Platform platform)
        {

        }

        /// <summary>
        /// Resolves entity asset, then sprite asset, and writes that sprite's MoveBox to the out
        /// parameter.
        /// </summary>
        public void GetMoveBox(out TestBox box)
        {
            EntityAsset entity_props = AssetManager.EntityAssets[EntityPropsIndex];
            SpriteAsset sprite = AssetManager.SpriteAssets[entity_props.SpriteIndex];
            box = sprite.MoveBox;
        }

        /// <summary>
        /// Passes this entity along so the sprite asset can work from its state. The return value
        /// and the x and y results come from SpriteAsset.GetAnchorPosition.
        /// </summary>
        public bool GetAnchorPosition(string anchor_name, ref int x, ref int y)
        {
            EntityAsset entity_props = AssetManager.EntityAssets[EntityPropsIndex];
            SpriteAsset sprite = AssetManager.SpriteAssets[entity_props.SpriteIndex];
            return sprite.GetAnchorPosition(anchor_name, this, ref x, ref y);
        }

        public EntityAsset GetEntityAsset()
        {
            return AssetManager.EntityAssets[EntityPropsIndex];
        }

        /// <summary>
        /// Uses the same two-step chain as GetMoveBox, through GetSpriteIndex.
        /// </summary>
        public SpriteAsset GetSpriteAsset()
        {
            return AssetManager.SpriteAssets[GetSpriteIndex()];
        }

        /// <summary>
        /// Reads SpriteIndex off the entity asset on each call rather than caching it.
        /// </summary>
        public int GetSpriteIndex()
        {
            return AssetManager.EntityAssets[EntityPropsIndex].SpriteIndex;
        }
    }
}
