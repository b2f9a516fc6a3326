using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ConsoleDebugging
{
    /// <summary>
    /// The debug panel: holds the buttons the visual debuggers add, each under its card (a
    /// child object named by the card's path).
    /// </summary>
    public class DebugManager : MonoBehaviour, IServiceLocatorComponent
    {
        private readonly List<Button> _buttons = new List<Button>();

        public ServiceLocator MyServiceLocator { get; set; }

        /// <summary>
        /// Every button on the panel, in the order they were added.
        /// </summary>
        public IReadOnlyList<Button> Buttons => _buttons;

        /// <summary>
        /// Makes a button under the card with its label and, when given, a second label on a child
        /// object and a background color.
        /// </summary>
        public Button CreateButton(string cardPath, string buttonText, Color? buttonColor = null, string textOnChildObject = "")
        {
            GameObject buttonObject = new GameObject(string.IsNullOrEmpty(buttonText) ? "Button" : buttonText);
            buttonObject.transform.SetParent(GetCard(cardPath), false);

            Image background = buttonObject.AddComponent<Image>();
            background.color = buttonColor ?? Color.white;
            Button button = buttonObject.AddComponent<Button>();

            AddLabel(buttonObject.transform, "Text", buttonText);
            if (!string.IsNullOrEmpty(textOnChildObject))
                AddLabel(buttonObject.transform, "Child Text", textOnChildObject);

            _buttons.Add(button);
            return button;
        }

        private Transform GetCard(string cardPath)
        {
            if (string.IsNullOrEmpty(cardPath))
                return transform;

            Transform card = transform.Find(cardPath);
            if (card != null)
                return card;

            card = new GameObject(cardPath).transform;
            card.SetParent(transform, false);
            return card;
        }

        private static void AddLabel(Transform parent, string objectName, string text)
        {
            GameObject labelObject = new GameObject(objectName);
            labelObject.transform.SetParent(parent, false);
            labelObject.AddComponent<TextMeshProUGUI>().text = text;
        }
    }
}
