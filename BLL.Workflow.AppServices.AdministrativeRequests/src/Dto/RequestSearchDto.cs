namespace Models.Workflow
{
    public class RequestSearchDto
    {
        /// <summary>
        /// The RelatedEntityTypeEnum of the requests' role instances.
        /// </summary>
        public int RequestTypeEnum { get; set; }
    }
}
