/*
 * Scroll list entry that wraps either a data-set ClassType or a placeholder FutureClass. Setting
 * ClassType copies its model name into ModelName.
 */
using MelviNex.DataEntities;

public class ClassSideScrollListItem : UISideScrollListItem
{
    private ClassType m_classType;

    private ClassSideScrollList.FutureClass m_futureClassType;

    private SkinType m_skinType;

    /// <summary>
    /// Returns the stored name when present; only a null stored name with a placeholder set falls
    /// back to the placeholder's model.
    /// </summary>
    public override string ModelName
    {
        get 
        {
            if (m_modelName == null && m_futureClassType != null)
            {
                return m_futureClassType.m_modelName;
            }
            return m_modelName;
        }

        set 
        {
            m_modelName = value;
        }
    }

    public ClassType ClassType
    {
        get
        {
            return m_classType;
        }

        set
        {
            m_classType = value;
            ModelName = m_classType.model;
        }
    }

    public ClassSideScrollList.FutureClass FutureClassType
    {
        get
        {
            return m_futureClassType;
        }

        set
        {
            m_futureClassType = value;
        }
    }

    public SkinType SkinType
    {
        get
        {
            return m_skinType;
        }

        set
        {
            m_skinType = value;
        }
    }
}
