/*
 * Shows an "unlocked cog" image, hidden on Awake, once ActiveCog is called. Each time the object
 * is enabled it rebuilds its tooltip title from a localized string, with the critic level
 * multiplier of the injected reputation manager inserted as a percentage.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Manufacture
{
    public class ForgedCog : MonoBehaviour, IServiceLocatorComponent
    {
        [ServiceLocatorComponent(true)]
        private ReputationManager _reputationManager;

        [SerializeField]
        private Image _unlockedCog;
        [SerializeField]
        private UITooltipTrigger _uITooltip;
        [SerializeField]
        private LocalizedString _tooltip;
        public ServiceLocator MyServiceLocator { get; set; }

        private void Awake()
        {
            _unlockedCog.gameObject.SetActive(false);
        }

        private void OnEnable()
        {
            CreateTooltip();
        }
        
        private void CreateTooltip()
        {
            // The multiplier is shown as a percentage, so a multiplier of 0.25 becomes "25%" in
            // the tooltip value parameter.
            TranslationParameter parameter = new(TranslationKeys.ValueKey, $"{_reputationManager.CriticLevelMultiplier * 100f}%");
            UITooltipContent uITooltipData = new UITooltipContent();
            uITooltipData.Title = TranslationKeys.Translate(_tooltip, parameter);
            _uITooltip.SetTooltipContent(uITooltipData);
        }

        public void ActiveCog()
        {
            _unlockedCog.gameObject.SetActive(true);
        }
    }
}
