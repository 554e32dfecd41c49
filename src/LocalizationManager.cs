/*
 * SetText records each Text with its key and writes the key's translation in curLanguage.
 * SetLanguage later walks those records and rewrites each Text that still shows exactly the old
 * language's translation; a Text whose content was changed by other code since keeps that content,
 * though it stays recorded. Records whose Text objects have been destroyed are dropped during that
 * walk. curLanguage is static and shared, while the record of shown texts belongs to the instance
 * that Awake set as Singleton.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the texts of the game in the current language. A key is the English text; the table holds
/// its text in each SupportedLanguage, in the order of the enum. A key missing from the table is
/// shown as it is. The texts set here follow when the language changes.
/// </summary>
public class LocalizationManager : MonoBehaviour
{
    /// <summary>
    /// Holds the instance whose Awake ran last. Each instance has its own record of shown texts, so
    /// only texts set through this instance follow SetLanguage on it.
    /// </summary>
    public static LocalizationManager Singleton { get; private set; }

    /// <summary>
    /// Its integer value indexes both LanguageNames and every row of Texts, so SupportedLanguage's
    /// order must match the arrays. Assigning it directly skips the rewriting in SetLanguage; texts
    /// already set would then show the old language, and since the next SetLanguage compares
    /// against curLanguage's translation, they would no longer match and would stay unchanged.
    /// </summary>
    public static SupportedLanguage curLanguage;

    /// <summary>
    /// Read only by GetLanguageString, one entry per SupportedLanguage value in enum order.
    /// </summary>
    static readonly string[] LanguageNames = { "English", "Español", "Français", "Русский", "Deutsch", "中文" };

    // English, Spanish, French, Russian, German, Chinese.
    static readonly Dictionary<string, string[]> Texts = new Dictionary<string, string[]>
    {
        // Level names, from the level tree.
        { "Grove", new[] { "Grove", "Arboleda", "Bosquet", "Роща", "Hain", "树丛" } },
        { "Canopy", new[] { "Canopy", "Dosel", "Canopée", "Полог леса", "Blätterdach", "树冠" } },
        { "Roots", new[] { "Roots", "Raíces", "Racines", "Корни", "Wurzeln", "树根" } },
        { "Summit", new[] { "Summit", "Cumbre", "Sommet", "Вершина", "Gipfel", "山顶" } },
        { "Geometry", new[] { "Geometry", "Geometría", "Géométrie", "Геометрия", "Geometrie", "几何" } },
        { "Movement", new[] { "Movement", "Movimiento", "Mouvement", "Движение", "Bewegung", "移动" } },
        // The confirmation menu's headers and questions.
        { "Restart Level", new[] { "Restart Level", "Reiniciar nivel", "Recommencer le niveau", "Перезапуск уровня", "Level neu starten", "重新开始关卡" } },
        { "Are you sure you want to restart this level from the beginning and lose your current progress?", new[] {
            "Are you sure you want to restart this level from the beginning and lose your current progress?",
            "¿Seguro que quieres reiniciar este nivel desde el principio y perder tu progreso actual?",
            "Voulez-vous vraiment recommencer ce niveau depuis le début et perdre votre progression actuelle ?",
            "Вы уверены, что хотите начать этот уровень сначала и потерять текущий прогресс?",
            "Willst du dieses Level wirklich von vorn beginnen und deinen aktuellen Fortschritt verlieren?",
            "确定要从头重新开始本关并失去当前进度吗？" } },
        { "Quit Game", new[] { "Quit Game", "Salir del juego", "Quitter le jeu", "Выход из игры", "Spiel beenden", "退出游戏" } },
        { "Are you sure you want to Quit? You will lose all unsaved progress.", new[] {
            "Are you sure you want to Quit? You will lose all unsaved progress.",
            "¿Seguro que quieres salir? Perderás todo el progreso no guardado.",
            "Voulez-vous vraiment quitter ? Toute progression non sauvegardée sera perdue.",
            "Вы уверены, что хотите выйти? Весь несохранённый прогресс будет потерян.",
            "Willst du wirklich beenden? Aller nicht gespeicherte Fortschritt geht verloren.",
            "确定要退出吗？所有未保存的进度都将丢失。" } },
        { "Reset Game Progress", new[] { "Reset Game Progress", "Borrar el progreso", "Réinitialiser la progression", "Сброс прогресса", "Fortschritt zurücksetzen", "重置游戏进度" } },
        { "Are you sure you want to reset your current progress?", new[] {
            "Are you sure you want to reset your current progress?",
            "¿Seguro que quieres borrar tu progreso actual?",
            "Voulez-vous vraiment réinitialiser votre progression actuelle ?",
            "Вы уверены, что хотите сбросить текущий прогресс?",
            "Willst du deinen aktuellen Fortschritt wirklich zurücksetzen?",
            "确定要重置当前进度吗？" } },
        { "Load Game", new[] { "Load Game", "Cargar partida", "Charger la partie", "Загрузка игры", "Spiel laden", "载入游戏" } },
        { "Are you sure you want to load this existing save?", new[] {
            "Are you sure you want to load this existing save?",
            "¿Seguro que quieres cargar esta partida guardada?",
            "Voulez-vous vraiment charger cette sauvegarde ?",
            "Вы уверены, что хотите загрузить это сохранение?",
            "Willst du diesen Spielstand wirklich laden?",
            "确定要载入这个存档吗？" } },
        { "Delete Save", new[] { "Delete Save", "Borrar partida", "Supprimer la sauvegarde", "Удаление сохранения", "Spielstand löschen", "删除存档" } },
        { "Are you sure you want to delete this save? This cannot be undone.", new[] {
            "Are you sure you want to delete this save? This cannot be undone.",
            "¿Seguro que quieres borrar esta partida? No se puede deshacer.",
            "Voulez-vous vraiment supprimer cette sauvegarde ? C'est irréversible.",
            "Вы уверены, что хотите удалить это сохранение? Это нельзя отменить.",
            "Willst du diesen Spielstand wirklich löschen? Das kann nicht rückgängig gemacht werden.",
            "确定要删除这个存档吗？此操作无法撤销。" } },
        { "New Game", new[] { "New Game", "Nueva partida", "Nouvelle partie", "Новая игра", "Neues Spiel", "新游戏" } },
        { "Are you sure you want to create a new save?", new[] {
            "Are you sure you want to create a new save?",
            "¿Seguro que quieres crear una partida nueva?",
            "Voulez-vous vraiment créer une nouvelle sauvegarde ?",
            "Вы уверены, что хотите создать новое сохранение?",
            "Willst du wirklich einen neuen Spielstand anlegen?",
            "确定要新建存档吗？" } },
        // The values of the option selectors.
        { "High", new[] { "High", "Alta", "Haute", "Высокое", "Hoch", "高" } },
        { "Medium", new[] { "Medium", "Media", "Moyenne", "Среднее", "Mittel", "中" } },
        { "Low", new[] { "Low", "Baja", "Basse", "Низкое", "Niedrig", "低" } },
        // The option descriptions.
        { "Frames the game may skip to keep its speed when drawing falls behind.", new[] {
            "Frames the game may skip to keep its speed when drawing falls behind.",
            "Fotogramas que el juego puede saltar para mantener la velocidad cuando el dibujo se retrasa.",
            "Images que le jeu peut sauter pour garder sa vitesse quand l'affichage prend du retard.",
            "Сколько кадров игра может пропустить, чтобы сохранить скорость, когда отрисовка отстаёт.",
            "Bilder, die das Spiel überspringen darf, um sein Tempo zu halten, wenn die Darstellung nachhinkt.",
            "画面绘制落后时，游戏为保持速度可跳过的帧数。" } },
        { "Shows the time, spirit birds and totems while you play.", new[] {
            "Shows the time, spirit birds and totems while you play.",
            "Muestra el tiempo, los pájaros espíritu y los tótems mientras juegas.",
            "Affiche le temps, les oiseaux esprits et les totems pendant la partie.",
            "Показывает время, птиц-духов и тотемы во время игры.",
            "Zeigt beim Spielen die Zeit, die Geistervögel und die Totems.",
            "游戏时显示时间、灵鸟和图腾。" } },
        { "Deaths send you back to the start of the level.", new[] {
            "Deaths send you back to the start of the level.",
            "Al morir vuelves al principio del nivel.",
            "Chaque mort vous renvoie au début du niveau.",
            "После смерти вы возвращаетесь в начало уровня.",
            "Nach einem Tod beginnst du am Anfang des Levels.",
            "死亡后回到关卡起点。" } },
        { "The language of the game's texts.", new[] {
            "The language of the game's texts.",
            "El idioma de los textos del juego.",
            "La langue des textes du jeu.",
            "Язык текстов игры.",
            "Die Sprache der Texte des Spiels.",
            "游戏文本的语言。" } },
    };

    // The texts set here, with their keys, so that they follow a change of language.
    readonly Dictionary<Text, string> shown = new Dictionary<Text, string>();

    void Awake()
    {
        Singleton = this;
    }

    /// <summary>
    /// The dictionary indexer replaces any earlier key recorded for the same Text, so a Text
    /// follows only the key it was given most recently.
    /// </summary>
    public void SetText(Text text, string key)
    {
        shown[text] = key;
        // A key absent from the table, or null, is written unchanged.
        text.text = Translate(key, curLanguage);
    }

    /// <summary>
    /// Wired to UISelectorLanguage.OnLanguageChanged: the texts still showing what was set here
    /// change to the language.
    /// </summary>
    public void SetLanguage(SupportedLanguage language)
    {
        // Iterates over a copy because destroyed entries are removed inside the loop, and removing
        // from a Dictionary while enumerating it directly would throw.
        foreach (KeyValuePair<Text, string> entry in shown.ToArray())
        {
            // Unity's overloaded == reports a destroyed Text as null, so records of destroyed
            // texts are removed here. For a live Text, the next check works like this: a Text set
            // with "Low" while English shows "Low", which equals Translate("Low", English), so
            // switching to French writes "Basse". If other code had since written a score into
            // that Text, the check fails and the score stays.
            if (entry.Key == null)
                shown.Remove(entry.Key);
            else if (entry.Key.text == Translate(entry.Value, curLanguage))
                entry.Key.text = Translate(entry.Value, language);
        }
        // Updated only after the loop, because the loop compares against the old language's
        // translation. Setting it first would compare each Text with the new language's string,
        // and no text would change except where the two translations are identical.
        curLanguage = language;
    }

    static string Translate(string key, SupportedLanguage language)
    {
        string[] texts;
        // The null check comes first because Dictionary.TryGetValue throws on a null key. A found
        // row is indexed by the language's integer value; every row holds six entries, so a value
        // outside 0 to 5 would throw IndexOutOfRangeException.
        return key != null && Texts.TryGetValue(key, out texts) ? texts[(int)language] : key;
    }

    public static string GetLanguageString(SupportedLanguage language)
    {
        // Looks only in LanguageNames, never in the texts table, so a language's name shows the
        // same in every current language.
        return LanguageNames[(int)language];
    }
}
