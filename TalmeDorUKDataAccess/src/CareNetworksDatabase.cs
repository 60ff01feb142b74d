/*
 * Keeps care networks and their care team members in two local tables, linked by each member's
 * CareNetworkId matching a network's MedicalRecordId. The read methods replace the single network
 * or the lists on the CareNetworksDTO they receive. SaveCareNetworksAsync upserts both lists in
 * one transaction, stamping each item with the current UTC time before it is written.
 */
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Constants;
using static TalmeDor.UK.Utilities.Enums;
using System.Linq;
using System.Threading.Tasks;

namespace TalmeDor.UK.DataAccess
{
    /// <summary>
    /// CareNetworksDatabase
    /// </summary>
    public class CareNetworksDatabase : BaseDatabase
    {
        /// <summary>
        /// Get By Medical Record ID
        /// </summary>
        /// <param name="careNetworkModel"></param>
        /// <returns></returns>
        public async Task GetCareRecordByIdAsync(CareNetworksDTO careNetworkModel)
        {
            var medicalRecordId = careNetworkModel.CareNetwork.MedicalRecordId;
            // The ID argument is evaluated before the await overwrites CareNetwork. The field then
            // holds the stored row, or null if no row has that MedicalRecordId.
            careNetworkModel.CareNetwork = await DataBaseConnection.SqlConnection
              .FindWithQueryAsync<CareNetworkModel>(
                  "SELECT  MedicalRecordId, MedicalRecordHeader, MedicalRecordSubHeader, CreatedOn, LastModifiedOn FROM CareNetworkModel WHERE MedicalRecordId = ?", careNetworkModel.CareNetwork.MedicalRecordId);
        }

        public async Task GetCareTeamRecordAsync(CareNetworksDTO careNetworkModel)
        {
            // Members are matched by CareNetworkId against the current network's MedicalRecordId,
            // so CareNetwork must be set first, for example by GetCareRecordByIdAsync.
            careNetworkModel.CareTeamList = await DataBaseConnection.SqlConnection
              .QueryAsync<CareTeamIndividualModel>("SELECT * FROM CareTeamIndividualModel WHERE CareNetworkId = ?", careNetworkModel.CareNetwork.MedicalRecordId);
        }

        public async Task GetCareNetworksAsync(CareNetworksDTO medicalRecordsData, int recordCount)
        {
            // Every network row is read; recordCount does not limit the query.
            var careNetworks = await DataBaseConnection.SqlConnection.QueryAsync<CareNetworkModel>($"SELECT MedicalRecordId, MedicalRecordHeader, MedicalRecordSubHeader, CreatedOn, LastModifiedOn FROM CareNetworkModel");

            // When the table is empty, CareNetworksList keeps its previous value and is not
            // replaced by an empty list.
            if (careNetworks != null && careNetworks.Any())
            {
                medicalRecordsData.CareNetworksList = new System.Collections.Generic.List<CareNetworkModel>();
                medicalRecordsData.CareNetworksList.AddRange(careNetworks);
            }
        }

        /// <summary>
        /// Save Medical Record List
        /// </summary>
        /// <param name="medicalRecordsData"></param>
        /// <returns></returns>
        public async Task SaveCareNetworksAsync(CareNetworksDTO medicalRecordsData)
        {            
            // Both loops share one transaction, so a failure in either one rolls back all writes
            // from this call.
            await DataBaseConnection.SqlConnection.RunInTransactionAsync((transaction) =>
            {
                foreach (var item in medicalRecordsData.CareNetworksList)
                {
                    // The timestamp is set on the item itself, so callers see the new
                    // LastModifiedOn after the call.
                    item.LastModifiedOn = GenericMethods.GetUTCDateTime();

                    var tt = transaction.Query<CareNetworkModel>("SELECT * FROM CareNetworkModel");

                    // A null result means no row has this MedicalRecordId, so the network is
                    // inserted; otherwise its headers and timestamp are updated.
                    var entities = transaction.FindWithQuery<CareNetworkModel>("SELECT * FROM CareNetworkModel WHERE MedicalRecordId = ?", item.MedicalRecordId);
                    if (entities == null)
                    {
                        string queryString = "INSERT INTO CareNetworkModel (MedicalRecordId, MedicalRecordHeader, MedicalRecordSubHeader, CreatedOn, LastModifiedOn) VALUES (?, ?, ?, ?, ?)";
                        // On insert, CreatedOn and LastModifiedOn both receive the same fresh
                        // timestamp.
                        transaction.Execute(queryString, item.MedicalRecordId, item.MedicalRecordHeader, item.MedicalRecordSubHeader, item.LastModifiedOn, item.LastModifiedOn);

                    }
                    else
                    {
                        // CreatedOn is not in the SET list, so an existing row keeps its original
                        // creation time.
                        string queryString = "UPDATE CareNetworkModel SET MedicalRecordHeader = ?, MedicalRecordSubHeader = ?, LastModifiedOn = ? WHERE MedicalRecordId = ?";
                        transaction.Execute(queryString, item.MedicalRecordHeader, item.MedicalRecordSubHeader, item.LastModifiedOn, item.MedicalRecordId);
                    }
                }
                // Runs after all networks are saved. A null CareTeamList throws here and also
                // rolls back the networks.
                foreach (var item in medicalRecordsData.CareTeamList)
                {
                    item.LastModifiedOn = GenericMethods.GetUTCDateTime();

                    var tt = transaction.Query<CareTeamIndividualModel>("SELECT * FROM CareTeamIndividualModel");

                    // The same upsert, keyed by CareTeamMemberId. The UPDATE can also move a
                    // member to another network by changing CareNetworkId.
                    var entities = transaction.FindWithQuery<CareTeamIndividualModel>("SELECT * FROM CareTeamIndividualModel WHERE CareTeamMemberId = ?", item.CareTeamMemberId);
                    if (entities == null)
                    {
                        string queryString = "INSERT INTO CareTeamIndividualModel (CareTeamMemberId, FirstName, LastName, Designation, CareNetworkId, CreatedOn, LastModifiedOn) VALUES (?, ?, ?, ?, ?, ?, ?)";
                        transaction.Execute(queryString, item.CareTeamMemberId, item.FirstName, item.LastName, item.Designation, item.CareNetworkId, item.LastModifiedOn, item.LastModifiedOn);

                    }
                    else
                    {
                        string queryString = "UPDATE CareTeamIndividualModel SET FirstName = ?, LastName = ?, Designation = ?, CareNetworkId = ?, LastModifiedOn = ? WHERE CareTeamMemberId = ?";
                        transaction.Execute(queryString, item.FirstName, item.LastName, item.Designation, item.CareNetworkId, item.LastModifiedOn, item.CareTeamMemberId);
                    }
                }
                return;
            });
            // Reached only after the transaction commits; if it throws, the exception propagates
            // and ErrorCode is left unchanged.
            medicalRecordsData.ErrorCode = ErrorCodes.NoError;
        }
    }
}
