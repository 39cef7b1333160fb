using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// What an application shows on the remote display (scoreboard), edited per application.
    /// </summary>
    public class ModelApplicationRemoteDisplay : DataEntityBase
    {
        private ObservableCollection<ScoreboardEvaluationLink> _scoreboardEvaluationLinks = new ObservableCollection<ScoreboardEvaluationLink>();

        public ObservableCollection<ScoreboardEvaluationLink> ScoreboardEvaluationLinks
        {
            get { return _scoreboardEvaluationLinks; }
            set
            {
                _scoreboardEvaluationLinks = value;
                OnPropertyChanged("ScoreboardEvaluationLinks");
            }
        }

        public List<ScoreboardEvaluationLink> BackupScoreboardEvaluationLinks { get; set; }

        /// <summary>
        /// Replaces the links of the application in the version's list by the ones edited here.
        /// </summary>
        public void Merge(List<ScoreboardEvaluationLink> currentSet, int applicationId)
        {
            currentSet.RemoveAll(l => l.ApplicationTypeId == applicationId);
            currentSet.AddRange(ScoreboardEvaluationLinks.Select(l => new ScoreboardEvaluationLink(l) { ApplicationTypeId = applicationId }));
        }
    }
}
