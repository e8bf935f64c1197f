/*
 * Hooks every direct child carrying a tk2dUIItem, so that a click sets PanLocManager's current
 * language.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PanLanguageSwitcher : MonoBehaviour
{
    protected IList<tk2dUIItem> buttons;

    void Awake()
    {
        buttons = transform
            .OfType<Transform>()
            .Select(c => c.GetComponent<tk2dUIItem>())
            .Where(c => c != null)
            .ToList();

        foreach (var button in buttons)
        {
            button.OnClickUIItem += SwitchLanguage;
        }
    }

    public void SwitchLanguage(tk2dUIItem item)
    {
        // Child names must contain '-' with the language after it, e.g. 'Btn-pt' gives 'pt'. A
        // name without '-' throws IndexOutOfRangeException.
        var lang = item.gameObject.name.Split('-')[1];
        PanLocManager.Instance.CurrentLanguage = lang;
    }
}
