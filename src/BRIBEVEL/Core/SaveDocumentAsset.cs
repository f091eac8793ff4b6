/*
 * Keeps a save document as raw bytes in a ScriptableObject; each read of Document decodes a fresh
 * copy.
 */
using UnityEngine;

namespace BRIBEVEL.Core
{
    public class SaveDocumentAsset : ScriptableObject
    {
        [HideInInspector]
        public byte[] _data;

        public SaveDocument Document
        {
            get { return SaveDocument.FromRawBytes(_data); }
            set { _data = value.ToRawBytes(); }
        }
    }
} 
