/*
 * Contract for objects that are numbered and written with an untyped save context, in checked and
 * NoCheck variants.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal interface IIndirectObject
    {
        long Number { get; set; }

        bool ProcessObject(object saveContext);

        long AssignObjectNumber(object saveContext, long objectNumber);

        long AssignObjectNumberNoCheck(object saveContext, long objectNumber);

        void Write(object saveContext, long objectNumber);

        void WriteNoCheck(object saveContext, long objectNumber);
    }
}
