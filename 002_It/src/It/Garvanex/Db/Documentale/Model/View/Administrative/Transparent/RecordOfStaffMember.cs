/*
 * Serializable Record that carries one staff Member. The constructor creates an empty Member, so
 * Employee is non-null on a new instance, although the setter still accepts null.
 */
using System;
using It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent;
using It.Garvanex.Db.Documentale.Model.Domain.Administrative.Transparent.Staff;

namespace It.Garvanex.Db.Documentale.Model.View.Administrative.Transparent
{
    [Serializable]
    public class RecordOfStaffMember : Record
    {
        private Member _Employee;

        public RecordOfStaffMember()
        {
            Employee = new Member();
        }

        public Member Employee
        {
            get { return _Employee; }
            set { _Employee = value; }
        }
    }
}
