/*
 * Builds fixed in-memory sample data and writes it into DTOs the caller supplies, so nothing is
 * fetched from elsewhere. GetCareNetworksList sets two networks and then calls GetCareTeamList on
 * the same object, so one call fills both lists. Each call replaces any list already on the DTO
 * with a new one. GetHiddenMenuData fills a fixed hidden-menu list and a no-error code.
 */
using TalmeDor.UK.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK.BusinessLogic
{
    public class DataStub
    {
        /// <summary>
        /// Changes and returns the same object it is given, so a null argument throws when the list
        /// is assigned. LastModifiedOn is read at each call, so two calls give different
        /// timestamps.
        /// </summary>
        public CareNetworksDTO GetCareNetworksList(CareNetworksDTO careNetworksDTO)
        {
            List<CareNetworkModel> careNetworkModels = new List<CareNetworkModel>() {
            new CareNetworkModel(){ MedicalRecordId = 1, MedicalRecordHeader = "Care4You", MedicalRecordSubHeader = "Minesota",LastModifiedOn = DateTimeOffset.UtcNow
            }, new CareNetworkModel(){ MedicalRecordId = 2, MedicalRecordHeader= "UMCY Hospital",MedicalRecordSubHeader= "Minesota Rochester",LastModifiedOn = DateTimeOffset.UtcNow } };
            careNetworksDTO.CareNetworksList = careNetworkModels;
            // This runs after the networks are set. Without it, CareTeamList would keep whatever
            // the caller left there.
            GetCareTeamList(careNetworksDTO);
            return careNetworksDTO;
        }
        /// <summary>
        /// This can also be called alone. It always sets four members, two for each network id.
        /// </summary>
        public void GetCareTeamList(CareNetworksDTO careNetworksDTO)
        {
            // Members link to a network by CareNetworkId matching MedicalRecordId (1 or 2).
            List<CareTeamIndividualModel> careTeamIndividualModele = new List<CareTeamIndividualModel>() {
            new CareTeamIndividualModel(){ CareTeamMemberId = 1,FirstName ="William",LastName="Smith",Designation="General Practitioner", CareNetworkId = 1},
            new CareTeamIndividualModel(){ CareTeamMemberId = 2,FirstName ="Tanya",LastName="Peters",Designation="Practice Nurse", CareNetworkId = 1},
            new CareTeamIndividualModel(){ CareTeamMemberId = 3,FirstName ="Jason",LastName="Bourne",Designation="General Practitioner", CareNetworkId = 2},
            new CareTeamIndividualModel(){ CareTeamMemberId = 4,FirstName ="Jill",LastName="Jonas",Designation="Practice Nurse", CareNetworkId = 2}
            };
            careNetworksDTO.CareTeamList = careTeamIndividualModele;
        }

        /// <summary>
        /// Fills the caller's object in place with the menus to hide: the pages of observation,
        /// medication, device and lab-result features, which this app has no page class for. Value
        /// is the page name that a menu target ends with.
        /// </summary>
        public Task<HiddenMenuUIDTO> GetHiddenMenuData(HiddenMenuUIDTO hiddenMenuUIDTO)
        {
            // Key and Value are both the enum member name, so eleven items result, in array order,
            // all active.
            hiddenMenuUIDTO.HiddenMenuItems = new[]
            {
                Pages.AddObservationPage, Pages.CreateObservationPage, Pages.MeasurementDetailsPage, Pages.DashboardMeasurementPage,
                Pages.MedicationAddEditPage, Pages.MedicationDetailPage, Pages.MedicineListPage,
                Pages.DeviceListPage, Pages.DeviceDetailPage, Pages.DevicePairingPage, Pages.LabResultsPage
            }.Select(page => new HiddenMenuModel { Key = page.ToString(), Value = page.ToString(), IsActive = true }).ToList();
            hiddenMenuUIDTO.ErrorCode = ErrorCodes.NoError;
            // Returns an already completed task. No asynchronous work happens here.
            return Task.FromResult(hiddenMenuUIDTO);
        }

        public string GetCareNetworkUrl() {
            var apiUrl = "https://nibbler.silktide.com";
            return apiUrl;
        }
    }
}
