/*
 * A serializable settings holder that Unity fills from serialized data, with the field exposed
 * read-only.
 */
using System;

[Serializable]
public class SpecialItemConf
{
    #region serialized_fields
	[UnityEngine.SerializeField]
    private float m_inflatedDuckForce;
    #endregion
	
    #region accessors
    public float InflatedDuckForce
    {
        get { return m_inflatedDuckForce; }
    }
    #endregion
}
