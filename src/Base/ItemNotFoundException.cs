using System;
namespace QuariBex.Base
{
    /// <include file="Docs/docs.xml" path="docs/class[@name='ItemNotFoundException']/membersignaturesonly/*"/>
    public class ItemNotFoundException : Exception
    {
        /// <include file="Docs/docs.xml" path="docs/example[@name='ArgumentException']/declcode/*"/>
        public ItemNotFoundException(string strMessage) : base(strMessage)
        {
        }
    }
}
