using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

/// <summary>
/// One instance per row type. Each load appends one table (index = load order); a path loaded again
/// is re-read into the index it already has.
/// </summary>
public class TableDataManager<T> where T : new()
{
    private static TableDataManager<T> m_instance;

    private List<Dictionary<int, T>> m_tbls = new List<Dictionary<int, T>>();
    private List<string> m_paths = new List<string>();
    private List<MainGame.Language> m_languages = new List<MainGame.Language>();

    public static TableDataManager<T> instance
    {
        get
        {
            if (m_instance == null)
                m_instance = new TableDataManager<T>();
            return m_instance;
        }
    }

    /// <summary>
    /// Tab-separated UTF-8 text: the first line names the columns by field name, the first column
    /// is the row key, an empty cell leaves the field at its default.
    /// </summary>
    public bool load(string path, MainGame.Language language)
    {
        string[] lines = Encoding.UTF8.GetString(Func.readBytes(path)).TrimStart('\uFEFF').Split('\n');
        string[] header = lines[0].TrimEnd('\r').Split('\t');
        FieldInfo[] fields = new FieldInfo[header.Length];
        for (int i = 0; i < header.Length; ++i)
            fields[i] = typeof(T).GetField(header[i].Trim());

        Dictionary<int, T> tbl = new Dictionary<int, T>();
        for (int l = 1; l < lines.Length; ++l)
        {
            string line = lines[l].TrimEnd('\r');
            if (line.Length == 0)
                continue;
            string[] cells = line.Split('\t');
            T row = new T();
            object boxed = row;
            for (int i = 0; i < cells.Length && i < fields.Length; ++i)
            {
                if (fields[i] == null || cells[i].Length == 0)
                    continue;
                fields[i].SetValue(boxed, Convert.ChangeType(cells[i], fields[i].FieldType, CultureInfo.InvariantCulture));
            }
            tbl[Convert.ToInt32(cells[0], CultureInfo.InvariantCulture)] = (T)boxed;
        }

        int index = m_paths.IndexOf(path);
        if (index < 0)
        {
            m_paths.Add(path);
            m_languages.Add(language);
            m_tbls.Add(tbl);
        }
        else
        {
            m_languages[index] = language;
            m_tbls[index] = tbl;
        }
        return true;
    }

    public Dictionary<int, T> getTbls(int tableIndex = 0)
    {
        if (tableIndex < 0 || tableIndex >= m_tbls.Count)
            return null;
        return m_tbls[tableIndex];
    }

    /// <summary>
    /// The first table that was loaded with this language.
    /// </summary>
    public Dictionary<int, T> getTbls(MainGame.Language language)
    {
        return getTbls(m_languages.IndexOf(language));
    }

    public void setTbls(Dictionary<int, T> tbls, int tableIndex)
    {
        m_tbls[tableIndex] = tbls;
    }
}
