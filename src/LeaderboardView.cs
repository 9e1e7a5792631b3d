/*
 * Fills a list of row views from a leaderboard. It first initializes the service. If there is a
 * positive survival score it uploads that score, and only then downloads the top 10 rows into the
 * rows on screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LeaderboardView : MonoBehaviour {

    public string m_LeaderboardId = "SurvivalMode";
    public TMP_Text m_HeaderUsername;
    public TMP_Text m_HeaderRank;
    public TMP_Text m_HeaderScore;

    public List<LeaderboardEntry> m_Entries;


    private void Start() {
        LeaderboardsService.Instance.InitializeService(m_LeaderboardId, Handle_OnInitializeComplete);
    }

    private void Handle_OnInitializeComplete() {
        // A score of 0 or less is not uploaded and the download starts directly.
        if(LeaderboardsService.Instance.SurvivalModeScore > 0){
            LeaderboardsService.Instance.UpdateScore(LeaderboardsService.Instance.SurvivalModeScore, DownloadLeaderboard);
        }
        else{
            DownloadLeaderboard();
        }
    }

    private void DownloadLeaderboard(){
        // Requests 10 rows, whatever the number of entry views.
        LeaderboardsService.Instance.GetLeaderBoardData(Handle_OnLeaderboardLoaded, 10);
    }

    private void Handle_OnLeaderboardLoaded() {
        //update and turn on entries
        int _rowCount = 0;

        // A missing dataset is treated as zero rows, so every entry is cleared.
        if(LeaderboardsService.Instance.LeaderboardDataset != null){
            _rowCount = LeaderboardsService.Instance.LeaderboardDataset.Count;
        }

        // Rows beyond the entry count are ignored, and extra entries are cleared; for example, 10
        // rows and 12 entries leave the last 2 cleared.
        for (int i = 0; i < m_Entries.Count; i++) {
            //feed data
            if (i < _rowCount) {
                m_Entries[i].SetEntryValue(LeaderboardsService.Instance.LeaderboardDataset[i]);
            }
            //clear remaining entries
            else {
                m_Entries[i].Clear();
            }
        }
    }
}
