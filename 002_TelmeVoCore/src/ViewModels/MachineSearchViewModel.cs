/*
 * Finds embroidery machines on the network and keeps the user's chosen one. Search clears
 * MachineList, sets IsSearching, and awaits EMDeviceManager.Instance.Search with a callback and a
 * timeout. The callback adds each new, named machine and passes it to SearchedMachineAction.
 * Select picks a machine from that list and stores it as JSON in the user profile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelmeVo.Core.Models.DataBase;
using EmbMachineSDK.Core;
using Microsoft.Maui.ApplicationModel;
using Newtonsoft.Json;

namespace TelmeVo.Core.ViewModels
{
    public class MachineSearchViewModel : BaseViewModel
    {
        /// <summary>
        /// Passed unchanged as the timeout argument of EMDeviceManager.Instance.Search.
        /// </summary>
        private const int SearchTimeout = 30000;
        public MachineInfo SelectedMachine;
        public Action<MachineInfo> SearchedMachineAction;
        public List<MachineInfo> MachineList = new();
        private bool isSearching;
        public bool IsSearching
        {
            get => isSearching;
            set
            {
                isSearching = value;
                //Change in main thread.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    NotifyPropertyChanged(nameof(IsSearching));
                });
            }
        }

        public MachineSearchViewModel()
        {
            ViewTitle = I18N.SearchMachineTitle;
        }

        public override void OnCreateView()
        {
            base.OnCreateView();
            // Loads the previously saved machine, so SelectedMachine can be non-null before any
            // search runs.
            SelectedMachine = DataContext.Instance.UserProfile.GetSelectedMachine();
        }

        public async Task Search()
        {
            MachineList.Clear();
            IsSearching = true;
            await EMDeviceManager.Instance.Search(p =>
            {
                // Setting IsSearching to false from outside makes any later reports be ignored
                // while the search call is still running.
                if (!IsSearching)
                {
                    return;
                }
                // Devices are de-duplicated by MacAddress: if two reports have the same address,
                // only the first is added and announced. Reports with an empty DeviceName are
                // dropped.
                if (!MachineList.Any(m => m.MacAddress == p.MacAddress) && !string.IsNullOrEmpty(p.DeviceName))
                {
                    MachineList.Add(p);
                    SearchedMachineAction?.Invoke(p);
                }
            }, SearchTimeout);
            // This runs only after the search call's task completes, so callbacks that arrive
            // after it are discarded by the check above.
            IsSearching = false;
        }

        public void Select(string macAddress)
        {
            // An address that is not in MachineList leaves SelectedMachine and the saved profile
            // unchanged.
            if (!MachineList.Exists(x => x.MacAddress.Equals(macAddress)))
            {
                return;
            }
            SelectedMachine = MachineList.FirstOrDefault(x => x.MacAddress.Equals(macAddress));
            SaveSelectMachine();
        }

        private void SaveSelectMachine()
        {
            if (SelectedMachine == null)
            {
                return;
            }
            try
            {
                // Any serialization or save failure is swallowed. SelectedMachine keeps the new
                // machine in memory while the profile may still hold the old JSON.
                string selectMachineJson = JsonConvert.SerializeObject(SelectedMachine);
                DataContext.Instance.UserProfile.SelectedMachineInfoJson = selectMachineJson;
                DataContext.Instance.SaveUserProfile();
            }
            catch
            {
                //Not do anything.
            }
        }
    }
}
