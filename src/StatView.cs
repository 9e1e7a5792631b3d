/*
 * Shows one stat as a localized name and a value. At Start it resolves the stat id, switching to
 * m_AlternativeKey when impossible mode is active and that option is set. It then reads the name
 * key from the config service and the value from the game state service. It can also refresh the
 * value whenever stats change.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class StatView : MonoBehaviour {
    public string m_OnStartStatId;

    public Localization.LocalizationComponent m_StatName;
    public TMP_Text m_Stat_Value;

    /// <summary>
    /// -1 means no inline sprite. Any other index appends a sprite tag, so value "12" with index 3
    /// gives "12 &lt;sprite=3&gt;".
    /// </summary>
    public int m_InlineGraphicIdx = -1;

    public bool m_SubscribeToChange;

    public bool m_UseAlternativeIfImpossibleMode;
    public string m_AlternativeKey;

    private void Start() {
        if (m_UseAlternativeIfImpossibleMode && GameStateService.Instance.ImpossibleModeActive)
            m_OnStartStatId = m_AlternativeKey;

        // An empty id leaves the view unfilled and skips subscribing; the public setters can still
        // fill it.
        if (string.IsNullOrEmpty(m_OnStartStatId)) {
            return;
        }

        StatState _state = GameStateService.Instance.GetStatWithID(m_OnStartStatId);
        StatConfig  _config = ConfigService.Instance.GetStatConfigWithID(m_OnStartStatId);

        SetStatName(_config.localizationKey);
        SetStatValue(_state.value);

        if (m_SubscribeToChange) {
            GameStateService.Instance.OnStatsChanged += Handle_RefreshStat;
        }
    }

    private void OnDestroy() {
        // Removing a handler that was never added has no effect; the check skips
        // GameStateService.Instance when IsAlive is false.
        if (SingletonAsComponent<GameStateService>.IsAlive) {
            GameStateService.Instance.OnStatsChanged -= Handle_RefreshStat;
        }
    }

    private void Handle_RefreshStat() {
        if (string.IsNullOrEmpty(m_OnStartStatId)) {
            return;
        }

        StatState _state = GameStateService.Instance.GetStatWithID(m_OnStartStatId);

        SetStatValue(_state.value);
    }

    public void SetStatName(string _name) {
        m_StatName.SetKey(_name);
    }

    public void SetStatValue(string _value) {
        if (m_InlineGraphicIdx != -1) {
            m_Stat_Value.text = string.Format("{0} <sprite={1}>", _value, m_InlineGraphicIdx);
        }
        else {
            m_Stat_Value.text = _value;
        }
    }

    public void SetStatValue(int _value) {
        SetStatValue(_value.ToString());
    }
}
