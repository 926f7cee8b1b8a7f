/*
 * Declares the layout settings and contact data for an address book demo. Only the serialized
 * fields can be set from the Unity inspector.
 */
using UnityEngine;
using VoxelBusters.Utility;
using VoxelBusters.NativePlugins;

namespace VoxelBusters.NativePlugins.Demo
{
    public class AddressBookDemo : NPDisabledFeatureDemo
    {
        #region Fields

        private float            m_eachColumnWidth;
        /// <summary>
        /// The inspector shows this as a slider limited to 10–200.
        /// </summary>
        [SerializeField, Range(10f, 200f)]
        private float            m_eachRowHeight          = 150f;
        [SerializeField]
        private int              m_maxContactsToRender    = 50;
		private AddressBookContact[] m_contactsInfo;
		private Texture[]		 m_contactPictures;
        [SerializeField]
        private GUIScrollView    m_contactsScrollView;

        #endregion
    }
}
