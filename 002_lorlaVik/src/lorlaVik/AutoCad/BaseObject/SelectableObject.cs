/*
 * Pairs a value with a selection flag, which is false unless the two-argument constructor sets it.
 */
namespace lorlaVik.AutoCad.BaseObject;

public class SelectableObject<T> 
{
    public bool IsSelected { get; set; }
    public T ObjectData { get; set; }

    public SelectableObject(T objectData)
    {
        ObjectData = objectData;
        IsSelected = false;
    }

    public SelectableObject(T objectData, bool isSelected)
    {
        IsSelected = isSelected;
        ObjectData = objectData;
    }
}
