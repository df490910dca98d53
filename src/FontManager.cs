/*
 * Switches a TextMeshPro text's font, material, color and size to match the current language.
 * FontReplace subscribes to Localization updates in Awake and applies the settings for the current
 * code in Start and on every update. It unsubscribes on destroy. Each stored FontReplacementData
 * can be captured from the text or applied to it. FontManager keeps a single static instance that
 * exposes shared font data and shader colors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DriftwoodIsland;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[ExecuteInEditMode]
public class FontManager : MonoBehaviour {

  [SerializeField]
  public ComplexFontData data;

  static FontManager instance;

  void Awake() {
    // The first instance to wake keeps the static slot; later ones leave it unchanged.
    if ( instance != null ) return;
    instance = this;
  }

  static public ComplexFontData Data {
    get { return instance.data; }
  }

  static public Color GetShaderColor(ComplexFontColor COLOR) {
    // Falls back to black when no instance or no data is set.
    if ( instance == null ) return Color.black;
    if ( instance.data == null ) return Color.black;
    return instance.data.GetShaderColor(COLOR);
  }

}

[Serializable]
public class FontReplacementData {
  public TMP_FontAsset font;
  public Material material;
  public string languageCode = string.Empty;
  public Color color = Color.white;
  public float size = 10f;

  /// <summary>
  /// An explicit material wins, else the font's own material is used. If the text has no shared
  /// material, or the font or its material is missing, it logs an error and stops before color and
  /// size are changed.
  /// </summary>
  public void LoadTo(TextMeshProUGUI tmp) {

    if ( tmp == null ) return;

    tmp.font = font;

    if ( material != null ) {
      tmp.fontSharedMaterial = material;
    }
    else {
      if ( tmp.fontSharedMaterial == null ) {
        Debug.LogError("no font material set", tmp);
        return;
      }

      if ( font == null || font.material == null ) {
        Debug.LogError("no font material set", tmp);
        return;
      }

      tmp.fontSharedMaterial = font.material;
    }

    tmp.SetMaterialDirty();

    tmp.color = color;
    tmp.fontSize = size;
    // Sets the existing text again so it is laid out with the new font and size.
    tmp.SetText(tmp.text, true);
  }

  /// <summary>
  /// Captures the text's current settings; languageCode is left as it was.
  /// </summary>
  public void SaveFrom(TextMeshProUGUI tmp) {
    font = tmp.font;
    material = tmp.fontSharedMaterial;
    color = tmp.color;
    size = tmp.fontSize;
  }
}

[Serializable]
[RequireComponent(typeof(TextMeshProUGUI))]
[DisallowMultipleComponent]
public class FontReplace : UIBehaviour {

  public Action callback;

  [SerializeField]
  List<FontReplacementData> _replacements;
  [SerializeField]
  protected FontReplacementData _default;

  TextMeshProUGUI _tmp;

  [SerializeField]
  protected bool _locked = false;

  [SerializeField]
  protected bool _dontReplace = false;

  protected FontReplacementData _current;

  public bool IsLocked { get { return _locked; } }

  public bool CanReplace { set { _dontReplace = !value; } }

  protected override void Awake() {
    base.Awake();
    _tmp = gameObject.GetComponent<TextMeshProUGUI>();
    Localization.OnUpdate.AddListener(OnLocalizationUpdate);
  }

  protected override void Start() {
    base.Start();
    OnLocalizationUpdate();
  }

  protected override void OnDestroy() {
    Localization.OnUpdate.RemoveListener(OnLocalizationUpdate);
  }

  /// <summary>
  /// Overwrites the default and every replacement with the same current text settings.
  /// </summary>
  public void SaveAll() {
    _tmp = gameObject.GetComponent<TextMeshProUGUI>();
    if ( _tmp == null ) return;
    if ( _default != null ) {
      _default.SaveFrom(_tmp);
    }
    if ( _replacements != null ) {
      foreach ( var replacement in _replacements ) {
        replacement.SaveFrom(_tmp);
      }
    }
  }

  /// <summary>
  /// Captures the current text settings into the record for langCode, then swaps in the given font.
  /// If the text's current font name contains complex, material[0] is used and the saved color's
  /// blue channel is zeroed. Otherwise material[1] is used, so the list needs two entries in that
  /// case.
  /// </summary>
  public void SaveReplacement(string complex, List<Material> material, TMP_FontAsset font, string langCode) {
    var replacement = _replacements.Find(x => x.languageCode == langCode);
    _tmp = gameObject.GetComponent<TextMeshProUGUI>();
    replacement.SaveFrom(_tmp);
    replacement.font = font;

    if ( _tmp.font.name.Contains(complex) ) {
      replacement.material = material[0];
      Color color = replacement.color;
      color.b = 0f;
      replacement.color = color;
    }
    else {
      replacement.material = material[1];
    }
  }

  public void SaveDefault() {
    _tmp = gameObject.GetComponent<TextMeshProUGUI>();
    if ( _default != null ) {
      _default.SaveFrom(_tmp);
    }
  }

  /// <summary>
  /// Returns early when there is no list or default, or when CanReplace was set false.
  /// </summary>
  public void Replace(string code = null) {

    if ( _replacements == null ) {
      return;
    }

    if ( _default == null ) {
      return;
    }

    if ( _dontReplace ) {
      return;
    }

    if ( string.IsNullOrEmpty(code) ) {
      code = Localization.currentCode;
    }
    // Skips the reload when the chosen record already matches the code.
    if ( _current != null && code == _current.languageCode ) {
      return;
    }

    if ( !string.IsNullOrEmpty(code) ) {
      // A code in Replacables uses the first record with that code; if none matches, the previous
      // record stays selected. Any other code falls back to the default.
      if ( Localization.Replacables.Contains(code) ) {
        foreach ( var replacement in _replacements ) {
          if ( replacement.languageCode == code ) {
            _current = replacement;
            break;
          }
        }
      }
      else {
        _current = _default;
      }
    }
    else {
      _current = _default;
    }

    if ( _current == null ) {
      return;
    }
    _current.LoadTo(_tmp);
  }

  void OnLocalizationUpdate() {
    Replace(Localization.currentCode);
    if ( callback != null ) {
      callback();
    }
  }

  /// <summary>
  /// Clears the callback. If missing, it creates a default record tagged en, and one blank record
  /// per Replacables language other than en when the list is empty.
  /// </summary>
  public void Init() {
    if ( callback != null ) {
      callback = null;
    }

    if ( _default == null ) {
      _default = new FontReplacementData();
      _default.languageCode = "en";
    }

    if ( _replacements == null || _replacements.Count == 0 ) {
      _replacements = new List<FontReplacementData>();
      var list = Localization.languages.ToList().ConvertAll(x => x.Key).ToList().FindAll(x => x != "en" && Localization.Replacables.Contains(x));
      foreach ( string x in list ) {
        var item = new FontReplacementData();
        item.languageCode = x;
        _replacements.Add(item);
      }
    }
  }

}
