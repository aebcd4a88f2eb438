/*
 * Keeps the player's chosen head, boots and weapon skins. Awake loads them from PlayerPrefs into
 * the inspector fields and mirrors them into the static fields. Each LateUpdate compares the two
 * sets, so any edit to the inspector fields, from the editor or from HardResetLocal, is copied to
 * the statics, saved and announced through OnSkinChanged once per change.
 */
using UnityEngine;

public class Donation : MonoBehaviour
{
    #region Свойства
    public static Donation instance = null;
    /// <summary>
    /// Last applied values; LateUpdate treats any difference from the m_ fields as a pending change
    /// to apply and save.
    /// </summary>
    public static SkinType headSkin, bootsSkin, weaponSkin;
    #endregion

    #region Инспекторные поля
    public SkinType m_headSkin;
    public SkinType m_bootsSkin;
    public SkinType m_weaponSkin;
    #endregion

    #region События
    public delegate void SkinChangedEvent();
    public static event SkinChangedEvent OnSkinChanged;
    #endregion

    #region Методы
    #region Отслеживание событий
    private void Awake()
    {
        CreateInstance();
        Load();

        HardReset.OnHardReset += HardResetLocal;
    }

    private void OnDestroy()
    {
        HardReset.OnHardReset -= HardResetLocal;
    }
    #endregion

    private void CreateInstance()
    {
        if (instance == null) { instance = this; }
        else { Destroy(this); }
    }

    private void Initialize()
    {
        headSkin = m_headSkin;
        bootsSkin = m_bootsSkin;
        weaponSkin = m_weaponSkin;
    }

    private void LateUpdate()
    {
        if (m_headSkin != headSkin || m_bootsSkin != bootsSkin || m_weaponSkin != weaponSkin)
        {
            Initialize();
            Save();
            if (OnSkinChanged != null) { OnSkinChanged(); }
        }
    }

    #region Работа с сохранениями.
    private void Load()
    {
        // A missing key falls back to "Standart"; a stored string that is not a SkinType member
        // makes Enum.Parse throw.
        m_bootsSkin = ParseSkinType(PlayerPrefs.GetString("BOOTS", "Standart"));
        m_headSkin = ParseSkinType(PlayerPrefs.GetString("HEAD", "Standart"));
        m_weaponSkin = ParseSkinType(PlayerPrefs.GetString("WEAPON", "Standart"));

        Initialize();
        if (OnSkinChanged != null) { OnSkinChanged(); }
    }

    private void Save()
    {
        PlayerPrefs.SetString("BOOTS", bootsSkin.ToString());
        PlayerPrefs.SetString("HEAD", headSkin.ToString());
        PlayerPrefs.SetString("WEAPON", weaponSkin.ToString());
        PlayerPrefs.Save();
    }

    private void HardResetLocal()
    {
        // Only the inspector fields change here; the next LateUpdate sees the mismatch, then
        // copies, saves and raises OnSkinChanged.
        m_bootsSkin = SkinType.Standart;
        m_headSkin = SkinType.Standart;
        m_weaponSkin = SkinType.Standart;
    }
    #endregion

    private SkinType ParseSkinType(string skinName)
    {
        return (SkinType)System.Enum.Parse(typeof(SkinType), skinName);
    }
    #endregion
}
