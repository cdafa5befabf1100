/*
 * A base class that reads and writes the public fields of the runtime subclass by index or by name
 * through reflection. Every call fetches GetType().GetFields() again, and an index counts into
 * that array. setFieldValue is the write path, as the class remarks require.
 */
using System.Reflection;

/// <summary>
/// 反射数据类
/// </summary>
/// <remarks>
/// 设置字段请使用<code>setFieldValue</code> 函数
/// 而非使用<code>getFieldValue</code> 获取引用进行修改
/// 否则无法通过回调函数传递数据改变后的数据。
/// </remarks>
public class ReflectionData
{
    public ReflectionData()
    {
    }

    /// <summary>
    /// 设置字段
    /// </summary>
    /// <param name="index">字段序号</param>
    /// <returns>成功则为true</returns>
    public bool setFieldValue(int index, object value)
    {
        var fieldArr = GetType().GetFields();
        // Only the upper bound is checked; an index at or past the field count returns false with
        // nothing written.
        if (index >= fieldArr.Length) return false;
        fieldArr[index].SetValue(this,value);
        return true;
    }

    public T getFieldValue<T>(int index)
    {
        var fieldArr = GetType().GetFields();
        if (index >= fieldArr.Length) return default(T);
        // A field whose value is not a T throws InvalidCastException here.
        return (T)fieldArr[index].GetValue(this);
    }

    public object getFieldValue(int index)
    {
        var fieldArr = GetType().GetFields();
        if (index >= fieldArr.Length) return null;
        return fieldArr[index].GetValue(this);
    }

    public FieldInfo getField(int index)
    {
        var fieldArr = GetType().GetFields();
        if (index >= fieldArr.Length) return null;
        return fieldArr[index];
    }

    public FieldInfo getField(string name)
    {
        var fieldArr = GetType().GetFields();
        foreach(var field in fieldArr)
        {
            // The name must match exactly, case included; the first match is returned and null if
            // none matches.
            if(name == field.Name)
            {
                return field;
            }
        }
        return null;
    }
}
