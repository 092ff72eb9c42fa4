using System.Collections;
using System.Data;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.PrintEngine.XmlPen
{
	internal interface IXmlPenBlockData
	{
				bool InitDataSet(ref DataSet ds);
				bool GetDataSet(out DataSet dsFull, out DataSet dsCurrentCustomized);
				bool GetUsedDataRefs(out Hashtable hstUsedData);
			
				bool IsContainer();

				/// <summary>
				/// Tells the container block that yet another child has been activated.
				/// </summary>
				/// <param name="bFirstElement">Indicates if this element is the first child of this container.</param>
				bool ProcessAsFirstElement(string strTableName, bool bFirstElement);
	}
}
