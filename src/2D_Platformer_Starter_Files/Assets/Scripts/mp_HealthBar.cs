/*
 * Shows health on a UI Slider: SetMaxHealth sets the range and fills the bar, and SetHealth then
 * moves the value.
 */
using UnityEngine;
using UnityEngine.UI;

public class mp_HealthBar : MonoBehaviour
{

    [SerializeField] public Slider slider;

    public void SetMaxHealth(int health) {
        slider.maxValue = health;
        slider.value = health;
    }

    public void SetHealth(int health) {
        slider.value = health;
    }
}
