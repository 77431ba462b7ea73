// Stand-in for DevExpress XPO's XPObject.
namespace DevExpress.Xpo
{
    public class XPObject
    {
        private readonly Session session;

        public XPObject(Session session)
        {
            this.session = session;
        }

        public int Oid { get; internal set; }

        public void Save()
        {
            session.Save(this);
        }
    }
}
