/*
 * Contract for blocks bound to data: they take a DataSet, return full and customized data sets,
 * and report the data references they use.
 */
using System.Collections;
using System.Data;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.XmlPen
{
    interface IXmlPenBlockData
    {
        bool InitDataSet(ref DataSet ds);

        bool GetDataSet(out DataSet dsFull, out DataSet dsCurrentCustomized);

        bool GetUsedDataRefs(out Hashtable hstUsedData);

        bool IsContainer();

        bool ProcessAsFirstElement(string strTableName, bool bFirstElement);
    }
}
