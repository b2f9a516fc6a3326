/*
 * Shows one past world event as a row: its name term, its icon and, if a tooltip trigger is
 * assigned, a tooltip built from the event's name and description terms.
 */
using I2.Loc;
using UnityEngine;

public class PastEventItem : MonoBehaviour
{
   [SerializeField] private Localize _eventName;
   [SerializeField] private UIImageMipmap _icon;
   [SerializeField] private UITooltipTrigger _eventDescription;
   
   private BaseWorldEvent _baseWorldEvent;

   public void Initialize(BaseWorldEvent baseWorldEvent)
   {
      _baseWorldEvent = baseWorldEvent;

      // Only the term is passed on, so the Localize component resolves the text itself for the
      // current language.
      _eventName.Term = _baseWorldEvent.EventName.mTerm;
      _icon.SetMipmap(_baseWorldEvent.Icon);

      if (_eventDescription != null)
      {
         _eventDescription.SetTooltipContent(new UITooltipContent()
         {
            UseI2 = true,
            TitleI2 = _baseWorldEvent.EventName.mTerm,
            DescriptionI2 = _baseWorldEvent.EventDescription.mTerm
         });
      }
   }
}
