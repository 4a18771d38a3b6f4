/*
 * Shows the active task's icon and label in the progress panel. The icon is downloaded into the
 * image and popped in by scaling from zero to full size over 0.25 seconds after a 1.5 second
 * delay. A null task or a task without an icon leaves the view unchanged.
 */
using DG.Tweening;
using SeldeTra.ForHireApp;
using Common.Download;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class StepActionView : MonoBehaviour
{
    [SerializeField]
    private RawImage _image;
    
    [SerializeField]
    private TMP_Text _stepText;

    private ImageDownloadSpinner _imageDownloadSpinner;
    private PlayerJobController _playerJobController;

    [Inject]
    void Construct(ImageDownloadSpinner imageDownloadSpinner, PlayerJobController playerJobController)
    {
        _imageDownloadSpinner = imageDownloadSpinner;
        _playerJobController = playerJobController;
    }
    
    public void SetTask(GalnoRex.Content.JobVO.Task task)
    {
        if (task == null)
        {
            return;
        }
        
        if (!string.IsNullOrEmpty(task.job_task_icon))
        {
            _imageDownloadSpinner.DownloadTo(task.job_task_icon, _image);
            // The label text comes from the job controller rather than from the task's own fields.
            _stepText.text = _playerJobController.GetTaskLabel(task);

            Vector3 scale = Vector3.one;
            _image.rectTransform.localScale = Vector3.zero;
            _image
                .rectTransform
                .DOScale(scale, 0.25f)
                .SetDelay(1.5f)
                .SetEase(Ease.OutBack);
        }
    }
}
