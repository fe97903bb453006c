/*
 * Concrete SmartApplication for package rows, built only through Create, which SmartApplications
 * uses as its package factory.
 */
namespace Talrotro.SmartClient.RemoteServices
{
    public class SmartPackage : SmartApplication
    {
        private SmartPackage(object[,] data, int row) : base(data, row)  { }
        internal static SmartPackage Create(object[,] data, int row)
        {
            return new SmartPackage(data, row);
        }
    }
}
