// Stand-in for DevExpress XPO's XPObject: a persistent row with an integer key, saved by its Session.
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
