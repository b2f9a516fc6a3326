/*
 * Row for a placed decoration: Initialize stores the info and scene element, then, only when both
 * are non-null, shows the icon and the name term.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DecoratingDesignElementUI : BaseDesignElementUI
{
    private DecoratingElementInfo _elementInfo;

    public void Initialize(DecoratingElementInfo shapeInfo, DecoratingDesignElement designElement)
    {
        _elementInfo = shapeInfo;
        _designElement = designElement;

        if (_elementInfo == null || _designElement == null)
        {
            return;
        }

        _icon.SetMipmap(_elementInfo.Icon);
        _name.text = _elementInfo.Name.mTerm;
    }
}
