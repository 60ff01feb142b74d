using TalmeDor.UK.Models;
using System;
using System.Collections.Generic;

namespace TalmeDor.UK.BusinessLogic
{
    public class DataStub
    {
        /// <summary>
        /// Fills the caller's object in place and returns that same instance, so the argument must
        /// not be null. Both lists are replaced on every call, not appended to.
        /// </summary>
        public CareNetworksDTO GetCareNetworksList(CareNetworksDTO careNetworksDTO)
        {
            List<CareNetworkModel> careNetworkModels = new List<CareNetworkModel>() {
            new CareNetworkModel(){ MedicalRecordId = 1, MedicalRecordHeader = "Care4You", MedicalRecordSubHeader = "Minesota",LastModifiedOn = DateTimeOffset.UtcNow
            }, new CareNetworkModel(){ MedicalRecordId = 2, MedicalRecordHeader= "UMCY Hospital",MedicalRecordSubHeader= "Minesota Rochester",LastModifiedOn = DateTimeOffset.UtcNow } };
            careNetworksDTO.CareNetworksList = careNetworkModels;
            // Runs after the networks are set so one call yields both lists.
            GetCareTeamList(careNetworksDTO);
            return careNetworksDTO;
        }
        public void GetCareTeamList(CareNetworksDTO careNetworksDTO)
        {
            // Members link to a network by CareNetworkId matching MedicalRecordId (1 or 2).
            // CareTeamMemberId is 1 for all four, so it cannot tell members apart.
            List<CareTeamIndividualModel> careTeamIndividualModele = new List<CareTeamIndividualModel>() {
            new CareTeamIndividualModel(){ CareTeamMemberId = 1,FirstName ="William",LastName="Smith",Designation="General Practitioner", CareNetworkId = 1},
            new CareTeamIndividualModel(){ CareTeamMemberId = 1,FirstName ="Tanya",LastName="Peters",Designation="Practice Nurse", CareNetworkId = 1},
            new CareTeamIndividualModel(){ CareTeamMemberId = 1,FirstName ="Jason",LastName="Bourne",Designation="General Practitioner", CareNetworkId = 2},
            new CareTeamIndividualModel(){ CareTeamMemberId = 1,FirstName ="Jill",LastName="Jonas",Designation="Practice Nurse", CareNetworkId = 2}
            };
            careNetworksDTO.CareTeamList = careTeamIndividualModele;
        }

        public string GetCareNetworkUrl() {
            var apiUrl = "https://nibbler.silktide.com";
            return apiUrl;
        }
    }
}
