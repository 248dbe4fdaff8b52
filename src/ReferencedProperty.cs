/*
 * Holds a property name together with a TDList of IIdCode items and a PopulateByRefMode, set
 * through the three-argument constructor or the matching properties.
 */
namespace RaldaNo
{
    public class ReferencedProperty
    {
        private TDList<IIdCode> m_LinkedCacheList;
        private string m_PropertyName;
        private PopulateByRefMode m_RefMode;

        /// <summary>
        /// Leaves all three fields at their defaults, with the name and list null until assigned.
        /// </summary>
        public ReferencedProperty()
        {
        }

        public ReferencedProperty(string name, TDList<IIdCode> list, PopulateByRefMode mode)
        {
            m_PropertyName = name;
            m_LinkedCacheList = list;
            m_RefMode = mode;
        }

        public string PropertyName
        {
            get { return m_PropertyName; }
            set { m_PropertyName = value; }
        }

        public TDList<IIdCode> LinkedCacheList
        {
            get { return m_LinkedCacheList; }
            set { m_LinkedCacheList = value; }
        }

        public PopulateByRefMode RefMode
        {
            get { return m_RefMode; }
            set { m_RefMode = value; }
        }
    }
}
